/*
 * Builds the nested INNER JOIN text of a MySQL FROM clause by walking a tree of join expressions
 * outward from a starting entity. For each join, ProcessLinkedEntitiesEx looks up the relation and
 * decides which side is the linked entity. It then wraps the clause built so far in a new
 * parenthesised join, going through an intersect table when the relation has one and through
 * document and version tables for document-type entities. It then recurses into that join's child
 * joins, with the linked entity as the new current entity. A counter passed by reference keeps
 * table aliases numbered across the whole tree, and ref strings collect filter text that stays out
 * of the ON clauses, plus primary-key select expressions, for the caller to use in the final
 * query.
 */
using System;
using System.Text;
using dmsHelper;
namespace renvevex
{
    /// <summary>
    /// MySQL implementation of dmsHelper.IDBAdaptor; its join builder is private, so calls into it
    /// come from within this class.
    /// </summary>
    internal partial class CDBMySQL : dmsHelper.IDBAdaptor
    {
        /// <summary>
        /// Process linked entities collection.
        /// </summary>
        /// <param name="poDB">IDB object.</param>
        /// <param name="poEntity">Entity object.</param>
        /// <param name="psFromClause">From clause.</param>
        /// <param name="poParameters">CParameters object.</param>
        /// <param name="peColumnset">Column set enumeration.</param>
        /// <param name="psEntityAlias">entity alias.</param>
        /// <param name="poJoins">Join expressions collection.</param>
        /// <param name="plCtr">Counter.</param>
        /// <param name="psExtendedCriteria">Extended criteria.</param>
        /// <param name="psExtendedOIDs">Extended OIDs.</param>
        /// <param name="pbDistinct">Apply select distinct yes/no.</param>
        private string ProcessLinkedEntitiesEx(IDB poDB, CEntity poEntity, string psFromClause, CParameters poParameters,ColumnSetEnum peColumnset, string psEntityAlias, CJoinExpressions poJoins, ref int plCtr, ref string psExtendedCriteria, ref string psExtendedOIDs, ref bool pbDistinct)
        {
            // The method returns psFromClause grown by one wrapped join per join expression,
            // including nested ones. For example, with clause "tblA AS tblA", no alias, plCtr 0
            // and one plain join to related entity tblB, the result is "(tblA AS tblA INNER JOIN
            // tblB AS tblB0 ON (tblA.X = tblB0.Y))", where X and Y are the relation's attribute
            // schema names. An empty poJoins returns the input unchanged.
            string lsIntersection = string.Empty;
            string lsIntersectEntity = string.Empty;
            // Holds the relation resolved for the current join; every branch of the loop reads its
            // schema names, attribute names and condition parts.
            IRelationalView loRelation = null;

            string lsCondition = string.Empty;
            string lsLinkEntitySchemaName = string.Empty;
            string lsPrimaryEntity = string.Empty;
            int llPrimaryEntityID = 0;
            string lsPrimaryEntityAlias = string.Empty;
            int llLinkedEntityID = 0;
            string lsLinkedEntityAliasName = string.Empty;
            string lsLinkedEntitySchemaName = string.Empty;
            string lsRelatedEntitySchemaName = string.Empty;
            string lsRelatedEntityAlias = string.Empty;
            int llRelatedEntityID = 0;
            CEntity loLinkedEntity = null;
            string lsRelatedTableSchemaName = string.Empty;
            string lsLinkedEntityOIDAlias = string.Empty;
            EntityTypeCodeEnum loLinkedEntityTypeCode = default(EntityTypeCodeEnum);
            // Set per join when a document-type linked entity needs its version tables joined in
            // and its criteria moved out of the ON clause into psExtendedCriteria.
            bool lbLinkEntityISNeedSpecialFilter = false;
            // Criteria text for the current join that is not placed in the ON clause; it is merged
            // into psExtendedCriteria at the end of each iteration.
            string lsLinkEntityCriteria = string.Empty;
            // Alias handed to the recursive call as psEntityAlias, so child joins attach their ON
            // conditions to that table alias.
            string lsNextEntityAlias = string.Empty;
            // Seeded with the incoming clause; each join replaces this builder with a new one
            // whose text wraps the previous text in an extra pair of parentheses.
            System.Text.StringBuilder lsBuilder = new System.Text.StringBuilder();
            lsBuilder.Append(psFromClause);
            // Each join is processed in collection order, and each one's child joins are processed
            // before the next sibling, so the final text nests in that order.
            foreach (CJoinExpression loJoin in poJoins)
            {
                #region lsLinkedEntityOIDAlias
                // Resolves the relation from the five names carried on the join, including the
                // intermediate attribute used for intersect relations.
                loRelation = poEntity.Relationship.GetRelationByAttribute(loJoin.PrimaryEntityName, loJoin.PrimaryAttributeName, loJoin.RelatedEntityName, loJoin.RelatedAttributeName, loJoin.PrimaryIntermediateAttributeName);
                // Cleared per join so one join's deferred criteria or special-filter decision is
                // never carried into the next.
                lsLinkEntityCriteria = string.Empty;
                lbLinkEntityISNeedSpecialFilter = false;
                lsLinkedEntityOIDAlias = string.Empty;
                // Case-insensitive comparison chooses the direction: when the current entity is
                // the relation's primary side, the linked entity is the related side; otherwise
                // the linked entity is the primary side, handled in the else branch.
                if (poEntity.Name.ToLower() == loJoin.PrimaryEntityName.ToLower()) // current entity is primary entity
                {
                    // In this direction the linked entity is the relation's related entity, so its
                    // id and schema name come from the related side.
                    llLinkedEntityID = loRelation.RelatedEntityID;
                    lsLinkedEntitySchemaName = loRelation.RelatedEntitySchemaName;
                    // The alias is the schema name with the counter appended; for example, related
                    // schema tblB with plCtr 3 gives tblB3.
                    lsLinkedEntityAliasName = loRelation.RelatedEntitySchemaName + plCtr.ToString();
                    // Child joins of this join attach to the linked table's alias.
                    lsNextEntityAlias = lsLinkedEntityAliasName;
                    // The entity is looked up by its numeric id converted to a string key.
                    loLinkedEntity = poDB.Schema.Entities.Item(llLinkedEntityID.ToString());
                    // The base type code drives the document and virtual-document checks, while
                    // the raw EntityTypeCode is compared later to choose between direct and
                    // tblDocument-routed version joins.
                    loLinkedEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(loLinkedEntity.EntityTypeCode);
                    // A negative type code swaps in the helper's virtual schema name; when that
                    // name differs from the relation's schema name, a special filter is forced for
                    // document types.
                    if (loLinkedEntity.EntityTypeCode < 0)
                    {
                        lsLinkEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName(loLinkedEntity.SchemaName);
                    }
                    else
                    {
                        lsLinkEntitySchemaName = loLinkedEntity.SchemaName;
                    }
                    // A key-column select expression is produced only for a custom column set
                    // whose join lists columns. For example, alias tblB3, primary key ID and
                    // JoinID J1 give "tblB3.ID AS J1OID".
                    if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                    {
                        lsLinkedEntityOIDAlias = lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                    }
                    // The primary side is the current entity; a negative primary entity id
                    // replaces its schema name with the virtual one, which is compared against the
                    // relation's condition entity below.
                    llPrimaryEntityID = loRelation.PrimaryEntityID;
                    lsPrimaryEntity = poEntity.SchemaName;
                    if (llPrimaryEntityID < 0)
                    {
                        lsPrimaryEntity = moddmsHelper.GetVirtualEntitySchemaName(lsPrimaryEntity);
                    }
                    // Without a caller-supplied alias, the current table is referenced by the
                    // relation's primary schema name, matching how a top-level table is aliased by
                    // its schema name.
                    if (string.IsNullOrEmpty(psEntityAlias))
                    {
                        lsPrimaryEntityAlias = loRelation.PrimaryEntitySchemaName;
                    }
                    else
                    {
                        lsPrimaryEntityAlias = psEntityAlias;
                    }
                    // Default text for the linked table; the document branches below replace it
                    // with a version-table join when a special filter is needed.
                    lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName;    
                    #endregion
                    // Without an intersect table, the linked table joins the current table
                    // directly in a single join.
                    if (!loRelation.IsIntersected)
                    {
                        #region lbIntersected == false
                        // Document and virtual-document entities may need tblDocVersions joined
                        // in, decided by the three checks that follow.
                        if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument || loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsVirtualDocument)
                        {
                            // The schema names differ when the linked entity uses a virtual schema
                            // name, which forces the special filter.
                            if (lsLinkEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            // A primary-to-related condition whose column belongs to neither the
                            // linked table nor the primary table also forces the special filter.
                            if (!lbLinkEntityISNeedSpecialFilter
                                && loRelation.HasPrimaryToRelatedCondition
                                && loRelation.PICEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower()
                                && loRelation.PICEntitySchemaName.ToLower() != lsPrimaryEntity.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            // As a last check, criteria that the analyser reports as touching more
                            // than one table force the special filter; null criteria skip this
                            // check.
                            if (!lbLinkEntityISNeedSpecialFilter && loJoin.Criteria != null)
                            {
                                CQueryAnalyser loAnalyser = new CQueryAnalyser();
                                lbLinkEntityISNeedSpecialFilter = loAnalyser.HasMultiTableCriteria(loJoin.Criteria, loLinkedEntity);
                            }
                            // The sign of DocumentID separates the two document kinds: the
                            // document branch keeps DocumentID > 0 and the virtual-document branch
                            // keeps DocumentID < 0, each joined to tblDocVersions rows whose
                            // FileMajorVersion is -1.
                            if (lbLinkEntityISNeedSpecialFilter)
                            {
                                if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument)
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsDocument)
                                    {
                                        // When the raw type code equals the document code, the
                                        // linked table is joined directly on DocumentID; with
                                        // plCtr 3 and alias tblB3 this yields "tblB AS tblB3 INNER
                                        // JOIN tblDocVersions AS tblDocVersions3 ON
                                        // (tblB3.DocumentID = tblDocVersions3.DocumentID AND
                                        // ...)".
                                        lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntityAliasName + ".DocumentID > 0) ";
                                    }
                                    else
                                    {
                                        // When only the base type is document, the linked table
                                        // reaches the versions through tblDocument, matched on the
                                        // linked entity's primary key, with tblDocument and
                                        // tblDocVersions aliases numbered by the same counter.
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    // The virtual-document counterpart: it uses the same two
                                    // shapes as the document branch, filtered to negative
                                    // DocumentID values.
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsVirtualDocument)
                                    {
                                        lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntityAliasName + ".DocumentID < 0) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                            }
                            // The related-table text is wrapped in its own parentheses so that a
                            // multi-table version join nests as a single join operand.
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN (" + lsRelatedTableSchemaName + ")");
                            // The join key compares the primary attribute on the current table
                            // with the related attribute on RelatedEntitySchemaName plus the
                            // counter, which in this direction is the linked table's alias.
                            lsBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + loRelation.PrimaryAttributeSchemaName + " = " + loRelation.RelatedEntitySchemaName + plCtr.ToString() + "." + loRelation.RelatedAttributeSchemaName);
                            // An optional extra relation condition is appended. Its column is
                            // qualified by the linked alias when the condition entity is the
                            // linked schema, and by the primary alias otherwise; the operator text
                            // and the raw value follow with no separator added here.
                            if (loRelation.HasPrimaryToRelatedCondition)
                            {
                                if (loRelation.PICEntitySchemaName.ToLower() == lsLinkedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + loRelation.RelatedEntitySchemaName + plCtr.ToString() + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder;
                            loBuilder = new CMySQLConditionBuilder();
                            // The join's own criteria are rendered as MySQL condition text using
                            // the supplied parameters; in this branch the last argument is the
                            // counter text.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, plCtr.ToString());
                            // With a special filter, the criteria stay out of the ON clause and
                            // are kept for psExtendedCriteria; the "))" closes the ON parenthesis
                            // and the outer wrapping parenthesis.
                            if (lbLinkEntityISNeedSpecialFilter) // has multi-tab condition
                            {
                                lsBuilder.Append("))");
                                lsLinkEntityCriteria = lsCondition;
                            }
                            else
                            {
                                // An empty rendered condition adds nothing; otherwise it is ANDed
                                // into the ON clause before both parentheses close.
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    lsBuilder.Append("))");
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {
                            // Non-document linked tables join directly, without extra parentheses
                            // around the table.
                            lsBuilder = new StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsRelatedTableSchemaName);
                            lsBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + loRelation.PrimaryAttributeSchemaName + " = " + lsLinkedEntityAliasName + "." + loRelation.RelatedAttributeSchemaName);
                            if (loRelation.HasPrimaryToRelatedCondition)
                            {
                                if (loRelation.PICEntitySchemaName.ToLower() == lsLinkedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntityAliasName + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder;
                            loBuilder = new CMySQLConditionBuilder();
                            // Here the full linked alias is passed to the condition builder, so
                            // criteria columns are qualified against that alias.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, lsLinkedEntityAliasName);
                            if (string.IsNullOrEmpty(lsCondition))
                            {
                                lsBuilder.Append("))");
                            }
                            else
                            {

                                lsBuilder.Append(" AND " + lsCondition + "))");
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region lbIntersected == true
                        // The counter is advanced before the intersect table is named, so a join
                        // entered at 3 aliases its intersect table as IntersectEntitySchemName
                        // plus 4, for example tblLink4.
                        plCtr += 1;
                        lsIntersectEntity = loRelation.IntersectEntitySchemName;
                        lsIntersection = loRelation.IntersectEntitySchemName + plCtr.ToString();
                        // The first of two joins in this branch: the intersect table is matched on
                        // the primary attribute of the current table equal to the intersect
                        // table's PI attribute.
                        lsBuilder = new StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsIntersectEntity + " AS " + lsIntersection);
                        lsBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + loRelation.PrimaryAttributeSchemaName + " = " + lsIntersection + "." + loRelation.PIAttributeSchemaName);
                        // The primary-to-intersect condition column is qualified by the intersect
                        // alias when the condition entity is the intersect table, and by the
                        // current table alias otherwise.
                        if (loRelation.HasPrimaryToIntersectCondition)
                        {
                            if (loRelation.PICEntitySchemaName.ToLower() == lsIntersectEntity.ToLower())
                            {
                                lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.PICAttributeSchemaName);
                            }
                            else
                            {
                                lsBuilder.Append(" AND " + lsPrimaryEntityAlias + "." +  loRelation.PICAttributeSchemaName);
                            }
                            lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                            lsBuilder.Append(loRelation.PIConditionValue);
                        }
                        // This closes the intersect join completely before the linked table is
                        // joined onto it.
                        lsBuilder.Append("))");
                        #region intersectEntity and lbIntersected == true, add filter 
                        // The same three special-filter checks as the direct case, but the extra
                        // condition tested is the related-to-intersect one, compared against the
                        // linked schema and the intersect alias.
                        if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument || loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsVirtualDocument)
                        {
                            if (lsLinkEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            if (!lbLinkEntityISNeedSpecialFilter
                                && loRelation.HasRelatedToIntersectCondition
                                && loRelation.RICEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower()
                                && loRelation.RICEntitySchemaName.ToLower() != lsIntersectEntity.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            if (!lbLinkEntityISNeedSpecialFilter && loJoin.Criteria != null)
                            {
                                CQueryAnalyser loAnalyser = new CQueryAnalyser();
                                lbLinkEntityISNeedSpecialFilter = loAnalyser.HasMultiTableCriteria(loJoin.Criteria, loLinkedEntity);
                            }

                            if (lbLinkEntityISNeedSpecialFilter)
                            {
                                if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument)
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsDocument)
                                    {
                                        // These document shapes alias the linked table as its
                                        // schema name plus the already-advanced counter, and they
                                        // add an outer parenthesis because no extra wrapping is
                                        // applied at the join below.
                                        lsRelatedTableSchemaName = "(" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID > 0)) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsVirtualDocument)
                                    {
                                        lsRelatedTableSchemaName = "(" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID < 0)) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                            }
                            else
                            {
                                // With no special filter, the linked table is aliased by its
                                // schema name plus the advanced counter.
                                lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString();
                            }
                            // The second join: the intersect table's RI attribute is matched to
                            // the related attribute on the linked table alias built from the
                            // advanced counter.
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsRelatedTableSchemaName);
                            lsBuilder.Append(" ON (" + lsIntersection + "." + loRelation.RIAttributeSchemaName + " = " + loRelation.RelatedEntitySchemaName + plCtr.ToString() + "." + loRelation.RelatedAttributeSchemaName);
                            lsNextEntityAlias = lsLinkedEntitySchemaName + plCtr.ToString();
                            if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                            {
                                lsLinkedEntityOIDAlias = lsNextEntityAlias + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                            }
                            // The related-to-intersect condition column is qualified by the linked
                            // table when the condition entity is the linked schema, and by the
                            // intersect alias otherwise, followed by the RI operator and value.
                            if (loRelation.HasRelatedToIntersectCondition)
                            {
                                if (loRelation.RICEntitySchemaName.ToLower() == lsLinkedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loRelation.RICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.RICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
                                lsBuilder.Append(loRelation.RIConditionValue);
                            }
                            
                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            // As in the direct case, the counter text is passed, and with a
                            // special filter the rendered criteria go to lsLinkEntityCriteria
                            // instead of the ON clause.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, plCtr.ToString());
                            if (lbLinkEntityISNeedSpecialFilter) // has multi-tab condition
                            {
                                lsBuilder.Append("))");
                                lsLinkEntityCriteria = lsCondition;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    lsBuilder.Append("))");
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {    
                            // For non-document entities the linked table uses
                            // lsLinkedEntityAliasName, the alias computed before the counter was
                            // advanced.
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName);
                            lsBuilder.Append(" ON (" + lsIntersection + "." + loRelation.RIAttributeSchemaName + " = " + lsLinkedEntityAliasName + "." + loRelation.RelatedAttributeSchemaName);
                            if (loRelation.HasRelatedToIntersectCondition)
                            {
                                // In this branch the related-to-intersect condition column goes on
                                // the intersect alias when the condition entity is the intersect
                                // table, and on the linked alias otherwise.
                                if (loRelation.RICEntitySchemaName.ToLower() == lsIntersectEntity.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.RICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntityAliasName + "." + loRelation.RICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
                                lsBuilder.Append(loRelation.RIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            // The criteria are rendered against the linked alias and always placed
                            // in the ON clause, since this path never sets a special filter.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, lsLinkedEntityAliasName);
                            if (string.IsNullOrEmpty(lsCondition))
                            {
                                lsBuilder.Append("))");
                            }
                            else
                            {
                                lsBuilder.Append(" AND " + lsCondition + "))");
                            }
                        }
                        #endregion

                        #endregion
                    }
                    // Only joins where the current entity is the primary side set the caller's
                    // distinct flag; the other direction leaves it as it was.
                    pbDistinct = true;
                   
                }
                else // another entity is primary entity
                {
                    // The reverse direction: the linked entity is the relation's primary entity,
                    // and the current entity sits on the related side.
                    llLinkedEntityID = loRelation.PrimaryEntityID;
                    lsLinkedEntitySchemaName = loRelation.PrimaryEntitySchemaName;
                    // The linked alias is the primary schema name plus the counter; for example,
                    // tblP with plCtr 2 gives tblP2.
                    lsLinkedEntityAliasName = loRelation.PrimaryEntitySchemaName + plCtr.ToString();
                    loLinkedEntity = poDB.Schema.Entities.Item(llLinkedEntityID.ToString());
                    loLinkedEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(loLinkedEntity.EntityTypeCode);
                    if (loLinkedEntity.EntityTypeCode < 0)
                    {
                        lsLinkEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName(loLinkedEntity.SchemaName);
                    }
                    else
                    {
                        lsLinkEntitySchemaName = loLinkedEntity.SchemaName;
                    }
                    // The key-column expression is built exactly as in the other direction, from
                    // the linked alias, its primary key and the JoinID.
                    if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                    {
                        lsLinkedEntityOIDAlias = lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                    }
                    llRelatedEntityID = loRelation.RelatedEntityID;
                    // The current entity's schema name is taken as the related schema, replaced by
                    // the virtual name when the related entity id is negative; it is compared
                    // against the condition entity below.
                    lsRelatedEntitySchemaName = poEntity.SchemaName;
                    if (llRelatedEntityID < 0)
                    {
                        lsRelatedEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName(lsRelatedEntitySchemaName);
                    }
                    // Without a caller alias, the current table is referenced by the relation's
                    // related schema name.
                    if (string.IsNullOrEmpty(psEntityAlias))
                    {
                        lsRelatedEntityAlias = loRelation.RelatedEntitySchemaName;
                    }
                    else
                    {
                        lsRelatedEntityAlias = psEntityAlias;
                    }
                    // Child joins of this join attach to the linked table's alias.
                    lsNextEntityAlias = lsLinkedEntityAliasName;

                    // Default linked-table text, replaced by a version join when a special filter
                    // applies.
                    lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName;
                    if (!loRelation.IsIntersected)
                    {
                        #region lbIntersected == false
                        if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument || loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsVirtualDocument)
                        {
                            if (lsLinkEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            // The special-filter condition check here uses the current entity's
                            // schema as the related side and the linked schema as the primary
                            // side.
                            if (!lbLinkEntityISNeedSpecialFilter
                                && loRelation.HasPrimaryToRelatedCondition
                                && loRelation.PICEntitySchemaName.ToLower() != lsRelatedEntitySchemaName.ToLower()
                                && loRelation.PICEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            if (!lbLinkEntityISNeedSpecialFilter && loJoin.Criteria != null)
                            {
                                CQueryAnalyser loAnalyser = new CQueryAnalyser();
                                lbLinkEntityISNeedSpecialFilter = loAnalyser.HasMultiTableCriteria(loJoin.Criteria, loLinkedEntity);
                            }
                            // These version-join shapes mirror those in the primary-side branch
                            // and keep the same DocumentID sign filters: greater than zero for
                            // documents and less than zero for virtual documents.
                            if (lbLinkEntityISNeedSpecialFilter)
                            {
                                if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument)
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsDocument)
                                    {
                                        lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntityAliasName + ".DocumentID > 0) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsVirtualDocument)
                                    {
                                        lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntityAliasName + ".DocumentID < 0) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntityAliasName + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                            }

                            // As in the other direction, the related text is wrapped in
                            // parentheses so a multi-table operand nests correctly.
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN (" + lsRelatedTableSchemaName + ")");
                            // The key compares the related attribute on the current table with the
                            // primary attribute on PrimaryEntitySchemaName plus the counter, which
                            // is the linked alias in this direction.
                            lsBuilder.Append(" ON (" + lsRelatedEntityAlias + "." + loRelation.RelatedAttributeSchemaName + " = " + loRelation.PrimaryEntitySchemaName + plCtr.ToString() + "." + loRelation.PrimaryAttributeSchemaName);
                            if (loRelation.HasPrimaryToRelatedCondition)
                            {
                                // The condition column goes on the linked table when the condition
                                // entity is the linked schema, and on the current table otherwise.
                                if (loRelation.PICEntitySchemaName.ToLower() == lsLinkedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + loRelation.PrimaryEntitySchemaName + plCtr.ToString() + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsRelatedEntityAlias + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }

                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            // The counter text is passed to the condition builder; with a special
                            // filter the result is deferred to psExtendedCriteria instead of the
                            // ON clause.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, plCtr.ToString());
                            if (lbLinkEntityISNeedSpecialFilter) // has multi-tab condition
                            {
                                lsBuilder.Append("))");
                                lsLinkEntityCriteria = lsCondition;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    lsBuilder.Append("))");
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {
                            // The plain non-document join: the linked table's primary attribute
                            // equals the current table's related attribute.
                            lsBuilder = new StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsRelatedTableSchemaName);
                            lsBuilder.Append(" ON (" + lsLinkedEntityAliasName + "." + loRelation.PrimaryAttributeSchemaName + " = " + lsRelatedEntityAlias + "." + loRelation.RelatedAttributeSchemaName);
                            if (loRelation.HasPrimaryToRelatedCondition)
                            {
                                // This condition is placed on the current table when the condition
                                // entity matches the current schema, and on the linked table
                                // otherwise.
                                if (loRelation.PICEntitySchemaName.ToLower() == lsRelatedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsRelatedEntityAlias + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntityAliasName + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, lsLinkedEntityAliasName);
                            if (string.IsNullOrEmpty(lsCondition))
                            {
                                lsBuilder.Append("))");
                            }
                            else
                            {

                                lsBuilder.Append(" AND " + lsCondition + "))");
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region lbIntersected == true
                        // The counter is advanced before the intersect alias is built, the same as
                        // in the primary-side intersect branch.
                        plCtr += 1;
                        lsIntersectEntity = loRelation.IntersectEntitySchemName;
                        lsIntersection = loRelation.IntersectEntitySchemName + plCtr.ToString();
                        lsBuilder = new StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsIntersectEntity + " AS " + lsIntersection);
                        // The first join goes from the current table's related attribute to the
                        // intersect table's RI attribute, reversing the key order used in the
                        // other direction.
                        lsBuilder.Append(" ON (" + lsRelatedEntityAlias + "." + loRelation.RelatedAttributeSchemaName + " = " + lsIntersection + "." + loRelation.RIAttributeSchemaName);
                        // The related-to-intersect condition is placed on the intersect alias when
                        // the condition entity is the intersect table, and on the current table
                        // otherwise.
                        if (loRelation.HasRelatedToIntersectCondition)
                        {
                            if (loRelation.RICEntitySchemaName.ToLower() == lsIntersectEntity.ToLower())
                            {
                                lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.RICAttributeSchemaName);
                            }
                            else
                            {
                                lsBuilder.Append(" AND " + lsRelatedEntityAlias + "." + loRelation.RICAttributeSchemaName);
                            }
                            lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
                            lsBuilder.Append(loRelation.RIConditionValue);
                        }
                        // This closes the intersect join before the linked primary-side table is
                        // added.
                        lsBuilder.Append("))");
                        #region intersectEntity and lbIntersected == true, add filter 
                        if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument || loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsVirtualDocument)
                        {
                            if (lsLinkEntitySchemaName.ToLower() != lsLinkedEntitySchemaName.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            // The primary-to-intersect condition forces a special filter when its
                            // entity is neither the current schema nor the intersect alias.
                            if (!lbLinkEntityISNeedSpecialFilter
                                && loRelation.HasPrimaryToIntersectCondition
                                && loRelation.PICEntitySchemaName.ToLower() != lsRelatedEntitySchemaName.ToLower()
                                && loRelation.PICEntitySchemaName.ToLower() != lsIntersectEntity.ToLower())
                            {
                                lbLinkEntityISNeedSpecialFilter = true;
                            }
                            if (!lbLinkEntityISNeedSpecialFilter && loJoin.Criteria != null)
                            {
                                CQueryAnalyser loAnalyser = new CQueryAnalyser();
                                lbLinkEntityISNeedSpecialFilter = loAnalyser.HasMultiTableCriteria(loJoin.Criteria, loLinkedEntity);
                            }

                            if (lbLinkEntityISNeedSpecialFilter)
                            {
                                if (loLinkedEntityTypeCode == EntityTypeCodeEnum.ectEdmsDocument)
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsDocument)
                                    {
                                        // These shapes alias the linked table by its schema name
                                        // plus the advanced counter; for example, tblP with
                                        // counter 4 gives tblP4 and tblDocVersions4.
                                        lsRelatedTableSchemaName = "(" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID > 0)) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    if (loLinkedEntity.EntityTypeCode == (int)EntityTypeCodeEnum.ectEdmsVirtualDocument)
                                    {
                                        lsRelatedTableSchemaName = "(" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1 AND " + lsLinkedEntitySchemaName + plCtr.ToString() + ".DocumentID < 0)) ";
                                    }
                                    else
                                    {
                                        lsRelatedTableSchemaName = "((" + lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString() + " INNER JOIN tblDocument AS tblDocument" + plCtr.ToString() + " ON (" + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr.ToString() + ".DocumentID AND tblDocument" + plCtr.ToString() + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr.ToString() + " ON (tblDocument" + plCtr.ToString() + ".DocumentID = tblDocVersions" + plCtr.ToString() + ".DocumentID AND tblDocVersions" + plCtr.ToString() + ".FileMajorVersion = -1))";
                                    }
                                }
                            }
                            else
                            {
                                // Without a special filter, the linked table is aliased by its
                                // schema name plus the advanced counter.
                                lsRelatedTableSchemaName = lsLinkedEntitySchemaName + " AS " + lsLinkedEntitySchemaName + plCtr.ToString();
                            }
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsRelatedTableSchemaName);
                            // The second join matches the intersect table's PI attribute to the
                            // primary attribute on PrimaryEntitySchemaName plus the counter.
                            lsBuilder.Append(" ON (" + lsIntersection + "." + loRelation.PIAttributeSchemaName + " = " + loRelation.PrimaryEntitySchemaName + plCtr.ToString() + "." + loRelation.PrimaryAttributeSchemaName);
                            lsNextEntityAlias = lsLinkedEntitySchemaName + plCtr.ToString();
                            if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                            {
                                lsLinkedEntityOIDAlias = lsNextEntityAlias + "." + loLinkedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                            }
                            if (loRelation.HasPrimaryToIntersectCondition)
                            {
                                // The primary-to-intersect condition is qualified by the linked
                                // table when its entity is the linked schema, and by the intersect
                                // alias otherwise.
                                if (loRelation.PICEntitySchemaName.ToLower() == lsLinkedEntitySchemaName.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntitySchemaName + plCtr.ToString() + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            // The counter text is passed here as well; the special-filter case
                            // defers the rendered criteria.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, plCtr.ToString());
                            if (lbLinkEntityISNeedSpecialFilter) // has multi-tab condition
                            {
                                lsBuilder.Append("))");
                                lsLinkEntityCriteria = lsCondition;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    lsBuilder.Append("))");
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {
                            // The non-document intersect path joins the linked table under
                            // lsLinkedEntityAliasName.
                            lsBuilder = new System.Text.StringBuilder("(" + lsBuilder.ToString() + " INNER JOIN " + lsLinkedEntitySchemaName + " AS " + lsLinkedEntityAliasName);
                            lsBuilder.Append(" ON (" + lsIntersection + "." + loRelation.PIAttributeSchemaName + " = " + lsLinkedEntityAliasName + "." + loRelation.PrimaryAttributeSchemaName);
                            if (loRelation.HasPrimaryToIntersectCondition)
                            {
                                // The condition column goes on the intersect alias when the
                                // condition entity is the intersect table, and on the linked alias
                                // otherwise.
                                if (loRelation.PICEntitySchemaName.ToLower() == lsIntersectEntity.ToLower())
                                {
                                    lsBuilder.Append(" AND " + lsIntersection + "." + loRelation.PICAttributeSchemaName);
                                }
                                else
                                {
                                    lsBuilder.Append(" AND " + lsLinkedEntityAliasName + "." + loRelation.PICAttributeSchemaName);
                                }
                                lsBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
                                lsBuilder.Append(loRelation.PIConditionValue);
                            }
                            CMySQLConditionBuilder loBuilder = new CMySQLConditionBuilder();
                            // The criteria are rendered against the linked alias and always ANDed
                            // into the ON clause when they are not empty.
                            lsCondition = loBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loLinkedEntity, lsLinkedEntityAliasName);
                            if (string.IsNullOrEmpty(lsCondition))
                            {
                                lsBuilder.Append("))");
                            }
                            else
                            {
                                lsBuilder.Append(" AND " + lsCondition + "))");
                            }
                        }
                        #endregion

                        #endregion
                    }
                }
                // The clause is stored back so the recursive call and the next sibling both build
                // on top of this join.
                psFromClause = lsBuilder.ToString();
                // Deferred criteria accumulate with AND. For example, "a=1" followed by a join
                // deferring "b=2" gives "a=1 AND (b=2)"; an empty value simply takes this join's
                // text, which may itself be empty.
                if (string.IsNullOrEmpty(psExtendedCriteria))
                {
                    psExtendedCriteria = lsLinkEntityCriteria;
                }
                else if (lsLinkEntityCriteria.Length > 0)
                {
                    psExtendedCriteria = psExtendedCriteria + " AND (" + lsLinkEntityCriteria + ")";
                }
                // Key-column expressions accumulate as a comma-separated list, for example
                // "tblB3.ID AS J1OID,tblC5.ID AS J2OID", ready to be added to a select list.
                if (string.IsNullOrEmpty(psExtendedOIDs))
                {
                    psExtendedOIDs = lsLinkedEntityOIDAlias;
                }
                else if (lsLinkedEntityOIDAlias.Length > 0)
                {
                    psExtendedOIDs = psExtendedOIDs + "," + lsLinkedEntityOIDAlias;
                }
                // The recursion descends into this join's child joins with the linked entity as
                // current entity and lsNextEntityAlias as its alias. The counter, criteria, key
                // columns and distinct flag are shared by reference, so all of them reflect the
                // whole subtree when it returns.
                psFromClause = ProcessLinkedEntitiesEx(poDB, loLinkedEntity, psFromClause, poParameters, peColumnset, lsNextEntityAlias, loJoin.Joins, ref plCtr, ref psExtendedCriteria, ref psExtendedOIDs, ref pbDistinct);
                lsBuilder = new System.Text.StringBuilder(psFromClause);
                // The counter advances after the subtree has been processed. For example, a join
                // handled at 0 with one plain child leaves the counter at 2 for the next sibling,
                // because the child advances it to 1 and this line advances it to 2.
                plCtr += 1;
            }

            // After the loop the clause holds every join of this level and all nested levels; when
            // poJoins is empty it is the caller's input unchanged.
            return psFromClause;
        }
    }
}
