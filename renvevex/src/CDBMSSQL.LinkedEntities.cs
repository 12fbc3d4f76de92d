/*
 * Turns a tree of join expressions into nested SQL Server INNER JOIN text wrapped around an
 * existing FROM clause. It walks each join relative to the entity being processed and then
 * recurses into that join's child joins. For each join it resolves the relationship and works out
 * whether the linked table is the relation's related side or its primary side. It then emits
 * either one direct join or two joins through a linking table. When the linked entity has a
 * document or image base type and its filter spans more tables, it also joins tblDocument and
 * tblDocVersions and moves the join's criteria out of the ON clause. Results leave through ref
 * parameters (the alias counter, AND-combined criteria, comma-joined key columns and a distinct
 * flag), which all recursion levels share and update in turn.
 */
using System;
using System.Data.OleDb;
using System.Text;
using dmsHelper;

namespace renvevex
{
	internal partial class CDBMSSQL : dmsHelper.IDBAdaptor
	{
		/// <summary>
		/// Returns psFromClause with every join in poJoins, and their nested joins, wrapped around
		/// it; an empty poJoins returns the clause unchanged. psEntityAlias is the alias under
		/// which poEntity already appears in the clause, and it is empty at the top level. plCtr is
		/// shared by reference so that the suffixes of aliases such as tblX3 or tblDocVersions3
		/// keep counting across sibling joins and recursion levels.
		/// </summary>
		private string ProcessLinkedEntitiesEx(IDB poDB, CEntity poEntity, string psFromClause, CParameters poParameters, ColumnSetEnum peColumnset, 
			string psEntityAlias, CJoinExpressions poJoins, ref int plCtr,
			ref string psExtendedCriteria, ref string psExtendedOIDs, ref bool pbDistinct)
		{
			string lsIntersectAlias = string.Empty;
			string lsIntersectEntityName = string.Empty;
			IRelationalView loRelation = null;
			string lsFromEntity = string.Empty;
			string lsCriteria = string.Empty;
			string lsPrimarySchemName = string.Empty;
			string lsPrimaryEntityCollectionName = string.Empty;
			int lPrimaryEntityID = 0;
			string lsSchemName = string.Empty;
			string lsRelSchemName = string.Empty;
			int lRelatedEntityID = 0;
			CEntity loRelatedEntity = null;
			string lsRelatedEntityID = string.Empty;
			EntityTypeCodeEnum vEntityTypeCode = 0;
			bool vbIncludeVersion = false;
			string lsExtendedCriteria = string.Empty;
			string lsColumnsClause = string.Empty;
			// Alias of the table each join brings in; its child joins hang off it.
			string lsNextEntityAlias = string.Empty;
			// Starts as the incoming clause. Each join replaces it with a new builder that puts an
			// opening parenthesis before all text so far, so joins nest from the left: A becomes
			// (A INNER JOIN B ...).
			StringBuilder moBuilder = new StringBuilder();
			CMSSqlConditionBuilder oBuilder = null;

			moBuilder.Append(psFromClause);

			// Each iteration emits one join, merges its criteria and key column into the ref
			// outputs, recurses into the join's child joins and then advances the counter.
			foreach (CJoinExpression loJoin in poJoins)
			{
				// The relation is used without a null check below, so every join expression must
				// resolve to a relation through these five names.
				loRelation = poEntity.Relationship.GetRelationByAttribute(loJoin.PrimaryEntityName, loJoin.PrimaryAttributeName, loJoin.RelatedEntityName,
					loJoin.RelatedAttributeName, loJoin.PrimaryIntermediateAttributeName);

				// The criteria, the key column and the version flag are reset per join so one join's decision
				// never carries into the next.
				lsExtendedCriteria = string.Empty;
				lsColumnsClause = string.Empty;
				vbIncludeVersion = false;

				if (poEntity.Name.ToLower() == loJoin.PrimaryEntityName.ToLower())	//indicator that poEntity is the Primary Entity
				{
					//we are concern with the related entity
					lRelatedEntityID = loRelation.RelatedEntityID;
					lsSchemName = loRelation.RelatedEntitySchemaName;
					// The alias is the related schema name suffixed with the counter, for example
					// tblX with plCtr 3 gives tblX3; the version tables below use the same suffix
					// (tblDocument3, tblDocVersions3).
					lsRelSchemName = loRelation.RelatedEntitySchemaName + plCtr.ToString();
					lsNextEntityAlias = lsRelSchemName;
					// The entity is looked up in the schema by its numeric ID rendered as text.
					loRelatedEntity = poDB.Schema.Entities.Item(lRelatedEntityID.ToString());
					// Only the base type code decides whether the document/image path below is
					// taken; the raw EntityTypeCode then picks the exact join shape.
					vEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(loRelatedEntity.EntityTypeCode);

					// A negative type code routes the schema name through
					// GetVirtualEntitySchemaName, and the result is compared with the relation's
					// schema name below to decide on version joins.
					if (loRelatedEntity.EntityTypeCode < 0)
					{
						lsRelatedEntityID = moddmsHelper.GetVirtualEntitySchemaName(loRelatedEntity.SchemaName);
					}
					else
					{
						lsRelatedEntityID = loRelatedEntity.SchemaName;
					}

					// A key column is only produced for a custom column set when this join asks
					// for columns, e.g. JoinID J1 gives "tblX3.<primary key> AS J1OID".
					if ((peColumnset == ColumnSetEnum.csCustom) && loJoin.Columns.Count > 0)
					{
						lsColumnsClause = lsRelSchemName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
					}

					lPrimaryEntityID = loRelation.PrimaryEntityID;
					lsPrimarySchemName = poEntity.SchemaName;

					// A negative primary entity ID maps the primary schema name the same way. That
					// name is only used to test where the relation's extra condition lives.
					if (lPrimaryEntityID < 0)
					{
						lsPrimarySchemName = moddmsHelper.GetVirtualEntitySchemaName(lsPrimarySchemName);
					}

					// At the top level the primary side is referenced by the relation's own schema
					// name, and inside recursion by the alias the caller already gave it.
					if (string.IsNullOrEmpty(psEntityAlias))
					{
						lsPrimaryEntityCollectionName = loRelation.PrimaryEntitySchemaName;
					}
					else
					{
						lsPrimaryEntityCollectionName = psEntityAlias;
					}

					// This is the plain form of the related table; the version branches below
					// replace it.
					lsFromEntity = lsSchemName + " AS " + lsRelSchemName;

					// A relation without a linking table produces one join; an intersected
					// relation produces two.
					if (loRelation.IsIntersected == false)
					{
						// Only document and image base types can need tblDocument/tblDocVersions,
						// and other types take the plain join at the else branch.
						if ((vEntityTypeCode == EntityTypeCodeEnum.ecDocument) ||
						   (vEntityTypeCode == EntityTypeCodeEnum.ecImage))
						{
							// The three checks run in order and stop once one sets the flag. The
							// first one fires when the entity's own schema name, after any virtual
							// mapping, differs case-insensitively from the relation's related
							// schema name.
							if (lsRelatedEntityID.ToLower() != lsSchemName.ToLower())
							{
								vbIncludeVersion = true;
							}

							// The extra join condition names a table that is neither the related
							// nor the primary table, which also turns on the version joins.
							if ((!vbIncludeVersion) && (loRelation.HasPrimaryToRelatedCondition))
							{
								if ((loRelation.PICEntitySchemaName.ToLower() != lsSchemName.ToLower()) && (loRelation.PICEntitySchemaName.ToLower() != lsPrimarySchemName.ToLower()))
								{
									vbIncludeVersion = true;
								}
							}
							if ((!vbIncludeVersion) && (loJoin.Criteria != null))
							{
								var loQueryAnalyser = new CQueryAnalyser();
								// The analyser's answer becomes the flag directly; this line only
								// runs while the flag is still false.
								vbIncludeVersion = loQueryAnalyser.HasMultiTableCriteria(loJoin.Criteria, loRelatedEntity);
							}

							// Four join shapes follow. They differ by type code and by the sign of
							// DocumentID, and each one keeps only tblDocVersions rows with
							// FileMajorVersion = -1.
							if (vbIncludeVersion)
							{
								if (vEntityTypeCode == EntityTypeCodeEnum.ecDocument)
								{
									// Type code 2 joins the entity straight to tblDocVersions on
									// its own DocumentID column and keeps positive DocumentIDs.
									if (loRelatedEntity.EntityTypeCode == 2)
									{
										lsFromEntity = lsSchemName + " AS " + lsRelSchemName +
													   " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (" + lsRelSchemName + ".DocumentID = tblDocVersions" + plCtr +
													   ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " +
													   lsRelSchemName + ".DocumentID > 0) ";
									}
									else
									{
										// Other document codes first join tblDocument on the
										// entity's primary key with positive DocumentID, then join
										// tblDocVersions from tblDocument.
										lsFromEntity = "((" + lsSchemName + " AS " + lsRelSchemName + " INNER JOIN tblDocument AS tblDocument" + plCtr +
													   " ON (" + lsRelSchemName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
													   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1))";
									}
								}
								else if (loRelatedEntity.EntityTypeCode == -2)
								{
									// Type code -2 mirrors the code 2 shape but keeps negative
									// DocumentIDs.
									lsFromEntity = lsSchemName + " AS " + lsRelSchemName +
											   " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
											   " ON (" + lsRelSchemName + ".DocumentID = tblDocVersions" + plCtr +
											   ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " +
											   lsRelSchemName + ".DocumentID < 0) ";
								}
								else
								{
									// The remaining image types mirror the tblDocument route but
									// keep negative DocumentIDs.
									lsFromEntity = "((" + lsSchemName + " AS " + lsRelSchemName + " INNER JOIN tblDocument AS tblDocument" + plCtr +
												   " ON (" + lsRelSchemName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
												   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
												   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1))";
								}
							}

							// lsFromEntity is wrapped in its own parentheses so that the version
							// joins act as one operand of this INNER JOIN.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN (" + lsFromEntity + ")"); //join parenthesized for paging extension

							// The ON clause opened here is left unclosed; the "))" appended later
							// closes both it and the leading parenthesis added above. Example: "(A
							// INNER JOIN (tblX AS tblX3 ...) ON (A.FK = tblX3.ID))".
							moBuilder.Append(" ON (" + lsPrimaryEntityCollectionName + "." + loRelation.PrimaryAttributeSchemaName + " = " +
								loRelation.RelatedEntitySchemaName + plCtr.ToString() + "." + loRelation.RelatedAttributeSchemaName);

							// The extra condition is placed on the related alias when its entity
							// is the related table, and on the primary side otherwise; the
							// operator text and the raw value are then appended after it.
							if (loRelation.HasPrimaryToRelatedCondition == true)
							{
								if (loRelation.PICEntitySchemaName.ToLower() == lsSchemName.ToLower())
								{
									moBuilder.Append(" AND " + loRelation.RelatedEntitySchemaName + plCtr + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsPrimaryEntityCollectionName + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							// For the version shapes the condition builder gets the counter text
							// as its last argument, not the related alias.
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, plCtr.ToString());

							// With version tables joined, the join's criteria stay out of the ON
							// clause and are handed to the caller through psExtendedCriteria
							// instead.
							if (vbIncludeVersion)
							{
								moBuilder.Append("))");
								lsExtendedCriteria = lsCriteria;
							}
							else
							{
								// Without version tables, non-empty criteria are ANDed into the ON
								// clause before it is closed.
								if (string.IsNullOrEmpty(lsCriteria))
								{
									moBuilder.Append("))");
								}
								else
								{
									moBuilder.Append(" AND " + lsCriteria + "))");
								}
							}
						}
						else
						{
							// Non-document types join the plain aliased table with no inner
							// parentheses.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsFromEntity);

							moBuilder.Append(" ON (" + lsPrimaryEntityCollectionName + "." + loRelation.PrimaryAttributeSchemaName + " = " +
								lsRelSchemName + "." + loRelation.RelatedAttributeSchemaName);

							if (loRelation.HasPrimaryToRelatedCondition == true)
							{
								if (loRelation.PICEntitySchemaName.ToLower() == lsSchemName.ToLower())
								{
									moBuilder.Append(" AND " + lsRelSchemName + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsPrimaryEntityCollectionName + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							// Here the builder receives the related alias, so the criteria are
							// qualified with names like tblX3.
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, lsRelSchemName);

							if (string.IsNullOrEmpty(lsCriteria))
							{
								moBuilder.Append("))");
							}
							else
							{
								moBuilder.Append(" AND " + lsCriteria + "))");
							}
						}
					}
					else	//related entity is intersected
					{
						// The counter is bumped before the linking alias is built, so with plCtr 3
						// the linking table becomes tblLink4 and the version tables of this join
						// use suffix 4.
						plCtr += 1;

						lsIntersectEntityName = loRelation.IntersectEntitySchemName;
						lsIntersectAlias = loRelation.IntersectEntitySchemName + plCtr.ToString();

						// The first of two joins links the primary side to the linking table
						// through the relation's PIAttribute column.
						moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsIntersectEntityName + " AS " + lsIntersectAlias);

						moBuilder.Append(" ON (" + lsPrimaryEntityCollectionName + "." + loRelation.PrimaryAttributeSchemaName + " = " +
										lsIntersectAlias + "." + loRelation.PIAttributeSchemaName);

						// The primary-to-linking condition goes on the linking alias when its
						// entity is the linking table, and on the primary side otherwise.
						if (loRelation.HasPrimaryToIntersectCondition == true)
						{
							if (loRelation.PICEntitySchemaName.ToLower() == lsIntersectEntityName.ToLower())
							{
								moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.PICAttributeSchemaName);
							}
							else
							{
								moBuilder.Append(" AND " + lsPrimaryEntityCollectionName + "." + loRelation.PICAttributeSchemaName);
							}
							moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
							moBuilder.Append(loRelation.PIConditionValue);
						}

						// The first join is closed completely before the related table is joined
						// from the linking table.
						moBuilder.Append("))");

						if ((vEntityTypeCode == EntityTypeCodeEnum.ecDocument) ||
						   (vEntityTypeCode == EntityTypeCodeEnum.ecImage))
						{
							// These are the same three checks as the direct case, but the
							// condition test uses the related-to-linking condition. It compares
							// against the related schema name and the suffixed linking alias.
							if (lsRelatedEntityID.ToLower() != lsSchemName.ToLower())
							{
								vbIncludeVersion = true;
							}

							if ((!vbIncludeVersion) && (loRelation.HasRelatedToIntersectCondition))
							{
								if ((loRelation.RICEntitySchemaName.ToLower() != lsSchemName.ToLower()) && (loRelation.RICEntitySchemaName.ToLower() != lsIntersectAlias.ToLower()))
								{
									vbIncludeVersion = true;
								}
							}
							if ((!vbIncludeVersion) && (loJoin.Criteria != null))
							{
								var loQueryAnalyser = new CQueryAnalyser();
								vbIncludeVersion = loQueryAnalyser.HasMultiTableCriteria(loJoin.Criteria, loRelatedEntity);
							}

							if (vbIncludeVersion)
							{
								if (vEntityTypeCode == EntityTypeCodeEnum.ecDocument)
								{
									if (loRelatedEntity.EntityTypeCode == 2)
									{
										// The shapes match the direct case, except that the
										// related table is aliased with lsSchemName plus the
										// bumped counter and the code 2 and -2 shapes get an extra
										// pair of parentheses.
										lsFromEntity = "(" + lsSchemName + " AS " + lsSchemName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (" + lsSchemName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1 AND " + lsSchemName + plCtr + ".DocumentID > 0)) ";
									}
									else
									{
										lsFromEntity = "((" + lsSchemName + " AS " + lsSchemName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr +
													   " ON (" + lsSchemName + plCtr + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
													   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1))";
									}
								}
								else if (loRelatedEntity.EntityTypeCode == -2)
								{
									lsFromEntity = "(" + lsSchemName + " AS " + lsSchemName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
												   " ON (" + lsSchemName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1 AND " + lsSchemName + plCtr + ".DocumentID < 0)) ";
								}
								else
								{
									lsFromEntity = "((" + lsSchemName + " AS " + lsSchemName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr +
												   " ON (" + lsSchemName + plCtr + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
												   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
												   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1))";
								}
							}
							else
							{
								// When no version tables are needed, a document or image table is
								// still aliased with the bumped counter.
								lsFromEntity = lsSchemName + " AS " + lsSchemName + plCtr;
							}

							// The second join links the linking table's RIAttribute column to the
							// related table's attribute.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsFromEntity);
							lsNextEntityAlias = lsSchemName + plCtr;
							if ((peColumnset == ColumnSetEnum.csCustom) && loJoin.Columns.Count > 0)
							{
								lsColumnsClause = lsNextEntityAlias + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
							}

							moBuilder.Append(" ON (" + lsIntersectAlias + "." + loRelation.RIAttributeSchemaName + " = " +
											loRelation.RelatedEntitySchemaName + plCtr + "." + loRelation.RelatedAttributeSchemaName);

							// The related-to-linking condition uses the RIC fields and attaches to
							// the related alias when its entity is the related table.
							if (loRelation.HasRelatedToIntersectCondition == true)
							{
								if (loRelation.RICEntitySchemaName.ToLower() == lsSchemName.ToLower())
								{
									moBuilder.Append(" AND " + lsSchemName + plCtr + "." + loRelation.RICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.RICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
								moBuilder.Append(loRelation.RIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							// Criteria are built the same way as in the direct case: they go to
							// extended criteria with version tables, and into the ON clause
							// without them.
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, plCtr.ToString());

							if (vbIncludeVersion)
							{
								moBuilder.Append("))");
								lsExtendedCriteria = lsCriteria;
							}
							else
							{
								if (string.IsNullOrEmpty(lsCriteria))
								{
									moBuilder.Append("))");
								}
								else
								{
									moBuilder.Append(" AND " + lsCriteria + "))");
								}
							}
						}
						else
						{
							// Non-document related tables in an intersected relation use
							// lsRelSchemName, which was built before the counter bump.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsSchemName + " AS " + lsRelSchemName);

							moBuilder.Append(" ON (" + lsIntersectAlias + "." + loRelation.RIAttributeSchemaName + " = " +
											lsRelSchemName + "." + loRelation.RelatedAttributeSchemaName);

							if (loRelation.HasRelatedToIntersectCondition == true)
							{
								// Here the condition attaches to the linking alias when its entity
								// is the linking table, and to the related alias otherwise.
								if (loRelation.RICEntitySchemaName.ToLower() == lsIntersectEntityName.ToLower())
								{
									moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.RICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsRelSchemName + "." + loRelation.RICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
								moBuilder.Append(loRelation.RIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							// The criteria are qualified with lsRelSchemName and ANDed into the
							// second join's ON clause when non-empty.
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, lsRelSchemName);

							if (string.IsNullOrEmpty(lsCriteria))
							{
								moBuilder.Append("))");
							}
							else
							{
								moBuilder.Append(" AND " + lsCriteria + "))");
							}
						}
					}
					// Only this branch sets the flag, and because it is passed by reference, once
					// any level sets it the flag stays set for the caller.
					pbDistinct = true; //to avoid duplicate records during paging
				}
				else //poEntity is the related entity
				{
					// In this branch the relation's primary entity is the table being joined in.
					// loRelatedEntity holds that primary entity, and it is aliased with the
					// primary schema name plus the counter.
					lPrimaryEntityID = loRelation.PrimaryEntityID;
					lsPrimarySchemName = loRelation.PrimaryEntitySchemaName;
					lsPrimaryEntityCollectionName = loRelation.PrimaryEntitySchemaName + plCtr.ToString();
					lsNextEntityAlias = lsPrimaryEntityCollectionName;
					loRelatedEntity = poDB.Schema.Entities.Item(lPrimaryEntityID.ToString());
					vEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(loRelatedEntity.EntityTypeCode);

					if (loRelatedEntity.EntityTypeCode < 0)
					{
						lsRelatedEntityID = moddmsHelper.GetVirtualEntitySchemaName(loRelatedEntity.SchemaName);
					}
					else
					{
						lsRelatedEntityID = loRelatedEntity.SchemaName;
					}

					// The key column comes from the primary entity's alias and primary key, with
					// the same "<JoinID>OID" name form.
					if ((peColumnset == ColumnSetEnum.csCustom) && loJoin.Columns.Count > 0)
					{
						lsColumnsClause = lsPrimaryEntityCollectionName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
					}

					// lsSchemName is poEntity's own schema name, mapped through
					// GetVirtualEntitySchemaName when the relation's related ID is negative.
					lRelatedEntityID = loRelation.RelatedEntityID;
					lsSchemName = poEntity.SchemaName;

					if (lRelatedEntityID < 0)
					{
						lsSchemName = moddmsHelper.GetVirtualEntitySchemaName(lsSchemName);
					}

					// lsRelSchemName is the alias of poEntity that is already in the clause, so
					// the joins below hang off it.
					if (string.IsNullOrEmpty(psEntityAlias))
					{
						lsRelSchemName = loRelation.RelatedEntitySchemaName;
					}
					else
					{
						lsRelSchemName = psEntityAlias;
					}

					// This is the plain aliased form of the primary table; version shapes replace
					// it.
					lsFromEntity = lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName;

					if (loRelation.IsIntersected == false)
					{
						if ((vEntityTypeCode == EntityTypeCodeEnum.ecDocument) ||
						   (vEntityTypeCode == EntityTypeCodeEnum.ecImage))
						{
							// The first version check compares the primary entity's schema name,
							// after any virtual mapping, with the relation's primary schema name.
							if (lsRelatedEntityID.ToLower() != lsPrimarySchemName.ToLower())
							{
								vbIncludeVersion = true;
							}

							if ((!vbIncludeVersion) && (loRelation.HasPrimaryToRelatedCondition))
							{
								if ((loRelation.PICEntitySchemaName.ToLower() != lsSchemName.ToLower()) && (loRelation.PICEntitySchemaName.ToLower() != lsPrimarySchemName.ToLower()))
								{
									vbIncludeVersion = true;
								}
							}
							if ((!vbIncludeVersion) && (loJoin.Criteria != null))
							{
								var loQueryAnalyser = new CQueryAnalyser();
								vbIncludeVersion = loQueryAnalyser.HasMultiTableCriteria(loJoin.Criteria, loRelatedEntity);
							}

							// The same four shapes are built around the primary table, chosen by
							// base type code, raw type code and DocumentID sign.
							if (vbIncludeVersion)
							{
								if (vEntityTypeCode == EntityTypeCodeEnum.ecDocument)
								{
									if (loRelatedEntity.EntityTypeCode == 2)
									{
										lsFromEntity = lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityCollectionName + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1 AND " + lsPrimaryEntityCollectionName + ".DocumentID > 0) ";
									}
									else
									{
										lsFromEntity = "((" + lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityCollectionName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
													   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr +
													   ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
									}
								}
								else if (loRelatedEntity.EntityTypeCode == -2)
								{
									lsFromEntity = lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityCollectionName + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1 AND " + lsPrimaryEntityCollectionName + ".DocumentID < 0) ";
								}
								else
								{
									lsFromEntity = "((" + lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityCollectionName + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
												   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr +
												   ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
								}
							}

							// The version shapes are wrapped as one operand, the same way as in
							// the direct related case.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN (" + lsFromEntity + ")"); //join parenthesized for paging extension

							// The join matches poEntity's related attribute to the
							// counter-suffixed primary alias's attribute.
							moBuilder.Append(" ON (" + lsRelSchemName + "." + loRelation.RelatedAttributeSchemaName + " = " +
								loRelation.PrimaryEntitySchemaName + plCtr.ToString() + "." + loRelation.PrimaryAttributeSchemaName);

							// The extra condition attaches to the primary alias when its entity is
							// the primary table, and to poEntity's alias otherwise.
							if (loRelation.HasPrimaryToRelatedCondition == true)
							{
								if (loRelation.PICEntitySchemaName.ToLower() == lsPrimarySchemName.ToLower())
								{
									moBuilder.Append(" AND " + loRelation.PrimaryEntitySchemaName + plCtr + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsRelSchemName + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, plCtr.ToString());

							// As before, version shapes move the criteria to psExtendedCriteria,
							// and otherwise the criteria are ANDed into the ON clause.
							if (vbIncludeVersion)
							{
								moBuilder.Append("))");
								lsExtendedCriteria = lsCriteria;
							}
							else
							{
								if (string.IsNullOrEmpty(lsCriteria))
								{
									moBuilder.Append("))");
								}
								else
								{
									moBuilder.Append(" AND " + lsCriteria + "))");
								}
							}
						}
						else
						{
							// A non-document primary table is joined plainly on primary attribute
							// equals related attribute.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsFromEntity);

							moBuilder.Append(" ON (" + lsPrimaryEntityCollectionName + "." + loRelation.PrimaryAttributeSchemaName + " = " +
												lsRelSchemName + "." + loRelation.RelatedAttributeSchemaName);

							if (loRelation.HasPrimaryToRelatedCondition == true)
							{
								if (loRelation.PICEntitySchemaName.ToLower() == lsSchemName.ToLower())
								{
									moBuilder.Append(" AND " + lsRelSchemName + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsPrimaryEntityCollectionName + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							// The criteria are qualified with the primary alias, since that is the
							// table this join brings in.
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, lsPrimaryEntityCollectionName);

							if (string.IsNullOrEmpty(lsCriteria))
							{
								moBuilder.Append("))");
							}
							else
							{
								moBuilder.Append(" AND " + lsCriteria + "))");
							}
						}
					}
					else
					{
						// Approached from the related side, the counter is bumped first, and
						// poEntity is then joined to the linking table through the RIAttribute
						// column.
						plCtr += 1;
						lsIntersectEntityName = loRelation.IntersectEntitySchemName;
						lsIntersectAlias = loRelation.IntersectEntitySchemName + plCtr.ToString();

						moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsIntersectEntityName + " AS " + lsIntersectAlias);

						moBuilder.Append(" ON (" + lsRelSchemName + "." + loRelation.RelatedAttributeSchemaName + " = " +
										lsIntersectAlias + "." + loRelation.RIAttributeSchemaName);

						// This condition compares the RIC entity with the linking table name to
						// choose which alias carries the RIC attribute.
						if (loRelation.HasRelatedToIntersectCondition == true)
						{
							if (loRelation.RICEntitySchemaName.ToLower() == lsIntersectEntityName.ToLower())
							{
								moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.RICAttributeSchemaName);
							}
							else
							{
								moBuilder.Append(" AND " + lsRelSchemName + "." + loRelation.RICAttributeSchemaName);
							}
							moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.RIConditionOp));
							moBuilder.Append(loRelation.RIConditionValue);
						}

						// The first join is closed before the primary table is joined from the
						// linking table.
						moBuilder.Append("))");

						if ((vEntityTypeCode == EntityTypeCodeEnum.ecDocument) ||
						   (vEntityTypeCode == EntityTypeCodeEnum.ecImage))
						{
							// These version checks mirror the related-side ones, using the primary
							// schema name and the primary-to-linking condition.
							if (lsRelatedEntityID.ToLower() != lsPrimarySchemName.ToLower())
							{
								vbIncludeVersion = true;
							}

							if ((!vbIncludeVersion) && (loRelation.HasPrimaryToIntersectCondition))
							{
								if ((loRelation.PICEntitySchemaName.ToLower() != lsSchemName.ToLower()) && (loRelation.PICEntitySchemaName.ToLower() != lsIntersectAlias.ToLower()))
								{
									vbIncludeVersion = true;
								}
							}
							if ((!vbIncludeVersion) && (loJoin.Criteria != null))
							{
								var loQueryAnalyser = new CQueryAnalyser();
								vbIncludeVersion = loQueryAnalyser.HasMultiTableCriteria(loJoin.Criteria, loRelatedEntity);
							}

							if (vbIncludeVersion)
							{
								if (vEntityTypeCode == EntityTypeCodeEnum.ecDocument)
								{
									if (loRelatedEntity.EntityTypeCode == 2)
									{
										// The shapes match the earlier primary-side ones, with the
										// primary table aliased by the bumped counter and the code
										// 2 and -2 shapes wrapped in extra parentheses.
										lsFromEntity = "(" + lsPrimarySchemName + " AS " + lsPrimarySchemName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (" + lsPrimarySchemName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1 AND " + lsPrimarySchemName + plCtr + ".DocumentID > 0)) ";
									}
									else
									{
										lsFromEntity = "((" + lsPrimarySchemName + " AS " + lsPrimarySchemName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr +
													   " ON (" + lsPrimarySchemName + plCtr + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
													   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
													   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
													   ".FileMajorVersion = -1))";
									}
								}
								else if (loRelatedEntity.EntityTypeCode == -2)
								{
									lsFromEntity = "(" + lsPrimarySchemName + " AS " + lsPrimarySchemName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
												   " ON (" + lsPrimarySchemName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1 AND " + lsPrimarySchemName + plCtr + ".DocumentID < 0)) ";
								}
								else
								{
									lsFromEntity = "((" + lsPrimarySchemName + " AS " + lsPrimarySchemName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr +
												   " ON (" + lsPrimarySchemName + plCtr + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName +
												   " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr +
												   " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr +
												   ".FileMajorVersion = -1))";
								}
							}
							else
							{
								// When no version tables are needed, the primary table is aliased
								// with the bumped counter.
								lsFromEntity = lsPrimarySchemName + " AS " + lsPrimarySchemName + plCtr;
							}

							// The second join matches the linking table's PIAttribute to the
							// primary alias's attribute.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsFromEntity);
							lsNextEntityAlias = lsPrimarySchemName + plCtr;
							if ((peColumnset == ColumnSetEnum.csCustom) && loJoin.Columns.Count > 0)
							{
								lsColumnsClause = lsNextEntityAlias + "." + loRelatedEntity.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
							}

							moBuilder.Append(" ON (" + lsIntersectAlias + "." + loRelation.PIAttributeSchemaName + " = " +
											loRelation.PrimaryEntitySchemaName + plCtr + "." + loRelation.PrimaryAttributeSchemaName);

							// The primary-to-linking condition is attached to the suffixed primary
							// alias when its entity is the primary table.
							if (loRelation.HasPrimaryToIntersectCondition == true)
							{
								if (loRelation.PICEntitySchemaName.ToLower() == lsPrimarySchemName.ToLower())
								{
									moBuilder.Append(" AND " + lsPrimarySchemName + plCtr + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, plCtr.ToString());

							// Version shapes again hand the criteria to psExtendedCriteria; other
							// shapes AND them into the ON clause.
							if (vbIncludeVersion)
							{
								moBuilder.Append("))");
								lsExtendedCriteria = lsCriteria;
							}
							else
							{
								if (string.IsNullOrEmpty(lsCriteria))
								{
									moBuilder.Append("))");
								}
								else
								{
									moBuilder.Append(" AND " + lsCriteria + "))");
								}
							}
						}
						else
						{
							// A non-document primary table is joined from the linking table under
							// the counter-suffixed primary alias.
							moBuilder = new StringBuilder("(" + moBuilder + " INNER JOIN " + lsPrimarySchemName + " AS " + lsPrimaryEntityCollectionName);

							moBuilder.Append(" ON (" + lsIntersectAlias + "." + loRelation.PIAttributeSchemaName + " = " +
											lsPrimaryEntityCollectionName + "." + loRelation.PrimaryAttributeSchemaName);

							if (loRelation.HasPrimaryToIntersectCondition == true)
							{
								// The condition goes on the linking alias when its entity is the
								// linking table, and on the primary alias otherwise.
								if (loRelation.PICEntitySchemaName.ToLower() == lsIntersectEntityName.ToLower())
								{
									moBuilder.Append(" AND " + lsIntersectAlias + "." + loRelation.PICAttributeSchemaName);
								}
								else
								{
									moBuilder.Append(" AND " + lsPrimaryEntityCollectionName + "." + loRelation.PICAttributeSchemaName);
								}
								moBuilder.Append(moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp));
								moBuilder.Append(loRelation.PIConditionValue);
							}

							oBuilder = new CMSSqlConditionBuilder();
							lsCriteria = oBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, loRelatedEntity, lsPrimaryEntityCollectionName);

							if (string.IsNullOrEmpty(lsCriteria))
							{
								moBuilder.Append("))");
							}
							else
							{
								moBuilder.Append(" AND " + lsCriteria + "))");
							}
						}
					}
				}

				// The clause is published before recursing, so the child joins wrap everything
				// built so far.
				psFromClause = moBuilder.ToString();

				// Criteria collected across joins are ANDed, with each later part in parentheses:
				// "a" followed by "b" gives "a AND (b)". Empty parts are skipped.
				if (string.IsNullOrEmpty(psExtendedCriteria))
				{
					psExtendedCriteria = lsExtendedCriteria;
				}
				else if (lsExtendedCriteria.Length > 0)
				{
					psExtendedCriteria = psExtendedCriteria + " AND (" + lsExtendedCriteria + ")";
				}

				// Key columns are comma-joined, for example "tblX3.ID AS J1OID,tblY4.ID AS J2OID".
				if (string.IsNullOrEmpty(psExtendedOIDs))
				{
					psExtendedOIDs = lsColumnsClause;
				}
				else if (lsColumnsClause.Length > 0)
				{
					psExtendedOIDs = psExtendedOIDs + "," + lsColumnsClause;
				}

				// The recursion handles this join's child joins, passing the entity resolved here
				// and that entity's alias as their anchor alias. It shares the counter and the outputs,
				// and it starts from the current counter value.
				psFromClause = ProcessLinkedEntitiesEx(poDB, loRelatedEntity, psFromClause, poParameters, peColumnset, lsNextEntityAlias, loJoin.Joins, ref plCtr,
									 ref psExtendedCriteria, ref psExtendedOIDs, ref pbDistinct);
				moBuilder = new StringBuilder(psFromClause);

				// After a join and all its children are done, the counter moves on so that the
				// next sibling gets new alias suffixes.
				plCtr += 1;
			}

			// The return holds the clause as last set by this level, including the joins added by
			// its recursive calls.
			return psFromClause;
		}
	}
}
