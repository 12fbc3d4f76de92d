/*
 * Generates MySQL view SQL by filling string templates with select lists and join clauses built
 * from schema metadata. GetCustomView drives a user query: it adds the root entity's selected
 * columns, then walks each join depth-first through GetCustomViewByJoin, which calls
 * GetCustomViewByEntity for every entity it visits. All three methods share six accumulator
 * strings passed by ref, so the order of the output follows the order of the visits.
 * GetDataListView builds the list view for one entity and caches the result by type code,
 * attribute count and column set. GetDocTypeView does the same for document types, without a
 * cache. Every join appended also adds one "(" to a bracket string that the template places ahead
 * of the nested joins.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMySQL : IDBAdaptor
    {
        /// <summary>
        /// Returns the filled custom view template for a query. The root entity is found by schema
        /// name and its selected columns are added with an empty join ID; each top-level join then
        /// adds its columns under its own join ID. The six accumulators start empty and are only
        /// appended to, so the final text lists root columns first, then join columns in
        /// depth-first order.
        /// </summary>
        private string GetCustomView(IDB poDB, CQuery poQuery)
        {
            //variables
            CEntity loEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
            // patch for virtual entity
            string ls_Entity_schemaname = loEntity.SchemaName;
            // Negative type codes mark virtual entities. Their view and table names are built from
            // the schema name mapped through GetVirtualEntitySchemaName, not from the raw schema
            // name.
            if (loEntity.EntityTypeCode < 0)
            {
                ls_Entity_schemaname = moddmsHelper.GetVirtualEntitySchemaName(ls_Entity_schemaname);
            }
            // end of the patch
            string ls_CUSTOM_SQL = VIEW_CUSTOM_SQL_TEMPLATE;
            // Both view names come from the same schema name. For tblInvoice the derived view is
            // v_tblInvoice and the entity view is vtblInvoice.
            string ls_DERIVED_VIEW_NAME = "v_" + ls_Entity_schemaname;
            string ls_ENTITY_VIEW_NAME = "v" + ls_Entity_schemaname;
            // Each column entry is appended with a leading comma. The _OB strings gather one "("
            // per join so the template can open all brackets before the joins that close them.
            string ls_VIEW_ENTITY_ATTRIBUTES = string.Empty;
            string ls_DERIVED_TABLE_JOIN_OB = string.Empty;
            string ls_DERIVED_TABLE_JOIN = string.Empty;
            string ls_ENTITY_ATTRIBUTES = string.Empty;
            string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
            string ls_SUPPLEMENTARY_JOIN = string.Empty;

            //handle selected column
            GetCustomViewByEntity(poDB, poQuery.Columns, "", loEntity, ls_DERIVED_VIEW_NAME, ls_ENTITY_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);


            //handle selected related column list  -- recursion
            foreach (CJoinExpression loJoin in poQuery.Joins)
            {
                // Each top-level join is resolved against the root entity, which decides which
                // side of the join is the child. Every join appends into the same accumulators.
                GetCustomViewByJoin(poDB, loJoin, loEntity, ls_DERIVED_VIEW_NAME, ls_ENTITY_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
            }

            // Every entry starts with a comma, so dropping the first character leaves a proper
            // list: ",a,b" becomes "a,b". If no column was selected anywhere the list stays empty
            // rather than being cut.
            ls_VIEW_ENTITY_ATTRIBUTES = (string.IsNullOrEmpty(ls_VIEW_ENTITY_ATTRIBUTES)) ? ls_VIEW_ENTITY_ATTRIBUTES : ls_VIEW_ENTITY_ATTRIBUTES.Substring(1);
            ls_ENTITY_ATTRIBUTES = (string.IsNullOrEmpty(ls_ENTITY_ATTRIBUTES)) ? ls_ENTITY_ATTRIBUTES : ls_ENTITY_ATTRIBUTES.Substring(1);

            // The view names go in first; the values inserted later hold no % placeholders.
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%ENTITY_VIEW_NAME", ls_ENTITY_VIEW_NAME);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%DERIVED_VIEW_NAME", ls_DERIVED_VIEW_NAME);
            // Each _OB placeholder is replaced before its shorter prefix. Replacing
            // %SUPPLEMENTARY_JOIN first would also match the start of %SUPPLEMENTARY_JOIN_OB and
            // leave "_OB" after the inserted join text. The same holds for %DERIVED_TABLE_JOIN_OB
            // below.
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%DERIVED_TABLE_JOIN_OB", ls_DERIVED_TABLE_JOIN_OB);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%ENTITY_ATTRIBUTES", ls_ENTITY_ATTRIBUTES);
            ls_CUSTOM_SQL = ls_CUSTOM_SQL.Replace("%VIEW_ENTITY_ATTRIBUTES", ls_VIEW_ENTITY_ATTRIBUTES);

            return ls_CUSTOM_SQL;
        }

        /// <summary>
        /// Finds the entity on the far side of one join relative to loParentEntity. It then
        /// recurses into the join's sub-joins with that entity as the new parent, and only
        /// afterwards adds this join's own columns. The child side depends only on whether the
        /// parent's Name equals PrimaryEntityName, so a join may be written in either direction.
        /// </summary>
        private void GetCustomViewByJoin(IDB poDB, CJoinExpression loJoin, CEntity loParentEntity,
            string ls_DERIVED_VIEW_NAME, string ls_ENTITY_VIEW_NAME, ref string ls_VIEW_ENTITY_ATTRIBUTES,
            ref string ls_DERIVED_TABLE_JOIN_OB, ref string ls_DERIVED_TABLE_JOIN, ref string ls_ENTITY_ATTRIBUTES,
            ref string ls_SUPPLEMENTARY_JOIN_OB, ref string ls_SUPPLEMENTARY_JOIN)
        {
            CEntity loChildEntity = null;

            // string.Compare without ignoreCase, so the names must match exactly, including case.
            // Any mismatch makes the primary side the child.
            if (string.Compare(loParentEntity.Name, loJoin.PrimaryEntityName) == 0)
            {
                loChildEntity = poDB.Schema.Entities.GetEntityByName(loJoin.RelatedEntityName);
            }
            else
            {
                loChildEntity = poDB.Schema.Entities.GetEntityByName(loJoin.PrimaryEntityName);
            }

            //first deal with sub join
            foreach (CJoinExpression loSubJoin in loJoin.Joins)
            {
                // Sub-joins are emitted before this join's columns, so select entries and join
                // text from deeper joins appear earlier in the accumulators.
                GetCustomViewByJoin(poDB, loSubJoin, loChildEntity, ls_DERIVED_VIEW_NAME, ls_ENTITY_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES,
                ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES,
                ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
            }

            // This join's columns use its JoinID as a suffix for table aliases and for the derived
            // view key column, which keeps repeated tables apart. For example, JoinID J2 on
            // tblDocument gives alias tblDocumentJ2, joined on v_tblInvoice.J2OID.
            GetCustomViewByEntity(poDB, loJoin.Columns, loJoin.JoinID, loChildEntity, ls_DERIVED_VIEW_NAME, ls_ENTITY_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);

        }

        /// <summary>
        /// Appends one entity's selected columns to the shared accumulators. A plain field becomes
        /// a pass-through column named by its ColumnID. A virtual field is resolved to the field it
        /// describes and turned into a readable value by a LEFT JOIN on a lookup table,
        /// tblStringData, tblUserAudit, tblUsers or tblGroups. After that, one INNER JOIN per
        /// owning entity ties that table to the derived view. lsJoinID is empty for the root
        /// entity. Nothing is added when no columns are selected.
        /// </summary>
        private void GetCustomViewByEntity(IDB poDB, CViewColumns loColums, string lsJoinID, CEntity loEntity
                           , string ls_DERIVED_VIEW_NAME, string ls_ENTITY_VIEW_NAME, ref string ls_VIEW_ENTITY_ATTRIBUTES
                           , ref string ls_DERIVED_TABLE_JOIN_OB, ref string ls_DERIVED_TABLE_JOIN, ref string ls_ENTITY_ATTRIBUTES
                           , ref string ls_SUPPLEMENTARY_JOIN_OB, ref string ls_SUPPLEMENTARY_JOIN)
        {
            //variables
            CKeyValueList loEntityList = null;
            IField loField = null;
            CEntity loLookupEntity = null;
            IField loLookupKeyField = null;
            IRelationalView loRelation = null;
            CColumn loColumn = null;
            string ls_Tablename = string.Empty;
            IField loOriginalField = null;
            CFieldEnumerator loEnumField = null;
            CFieldLookup loLookupField = null;
            string ls_Fieldname = string.Empty;
            string ls_Alias = string.Empty;

            //
            //Obtain the list of entities related by the fields selected;
            //
            if (loColums.Count == 0) { return; }

            CFieldList loFieldList = loEntity.Attributes;
            // Keyed by each field's owning entity name, with a field ID as the value. The join
            // loop below uses that ID only to reach a field again and read its entity name.
            loEntityList = new CKeyValueList();
            foreach (object loObject in loColums)
            {
                loColumn = (CColumn)loObject;
                loField = loFieldList.GetAttributeBySchemaName(loColumn.ColumnName);

                // Both branches record the field in the same way, under its owning entity name.
                if (loField.IsInherited)
                {
                    //Got to get all of the fields that are inherited: not just the base class fields
                    loEntityList.SetValue(loField.EntityName, loField.FieldID.ToString());
                }
                else
                {
                    loEntityList.SetValue(loField.EntityName, loField.FieldID.ToString());
                }

                //
                //handle virtual fields
                //
                if (loField.IsVirtual)
                {
                    // AttributeOf holds the field ID of the real field this virtual field
                    // describes. loOriginalField is that underlying field, and its stored value
                    // drives the join.
                    loOriginalField = loFieldList.Item(loField.AttributeOf.ToString());
                    // If the underlying field is also selected, the entity view already exposes it
                    // under its ColumnID, so the join reads that name. For example, a selected
                    // underlying field with ColumnID c2 makes the join compare against
                    // vtblInvoice.c2.
                    if (loColums.Exist(loOriginalField.SchemaName))
                    {
                        ls_Fieldname = loColums.Item(loOriginalField.SchemaName).ColumnID;
                    }
                    else
                    {
                        // The underlying field is not selected, so it is added to the derived
                        // select list under its own schema name; this gives the join a column to
                        // read.
                        ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + loOriginalField.EntityName + lsJoinID + "." + Box(loOriginalField.SchemaName) + " AS " + Box(loOriginalField.SchemaName);
                        ls_Fieldname = loOriginalField.SchemaName;
                    }

                    // The underlying field's type picks the kind of join. Types other than lookup,
                    // enumerator, creator, editor and owner add no view column for this column.
                    DBFieldTypeEnum eFieldType = loOriginalField.FieldType;
                    if (eFieldType == DBFieldTypeEnum.ftLookup)
                    {
                        // Each column gets its own alias from its ColumnID (c3 becomes c3lkup).
                        // This lets one lookup table be joined once per virtual column without
                        // name clashes.
                        ls_Alias = loColumn.ColumnID + "lkup";
                        loLookupField = (CFieldLookup)loOriginalField;
                        // A referenced type code of zero or less has no lookup entity to join. The
                        // column is then passed straight through.
                        if (loLookupField.ReferencedEntityTypeCode <= 0)
                        {
                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loColumn.ColumnID);
                            // The derived select reads the virtual field's schema name from the
                            // owning alias and names it by the ColumnID.
                            ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + loField.EntityName + lsJoinID + "." + Box(loField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                        }
                        else
                        {
                            // For a positive code, the referenced entity is found by type code and
                            // its primary-name field supplies the readable value. The relation
                            // between the two entities supplies the join keys.
                            loLookupEntity = poDB.Schema.Entities.GetEntityByTypeCode(loLookupField.ReferencedEntityTypeCode);
                            loLookupKeyField = loLookupEntity.Attributes.PrimaryNameKey;
                            loRelation = loEntity.Relationship.GetRelationByAttribute(loLookupEntity.Name,
                                loLookupEntity.Attributes.PrimaryKey.FieldName, loEntity.Name, loLookupField.FieldName, "");

                            // When the primary-name field belongs to the lookup entity itself,
                            // that entity's table is joined directly on the relation's primary
                            // attribute.
                            if (loLookupKeyField.EntityID == loLookupEntity.OID) //PRIMARYNAME key
                            {
                                // The readable name is exposed under the virtual column's ColumnID
                                // in place of the raw value.
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + "." + loLookupKeyField.SchemaName + " AS " + Box(loColumn.ColumnID);
                                // One "(" per LEFT JOIN. The join text ends with "))": one bracket
                                // closes its ON clause and one closes this bracket.
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loLookupEntity.SchemaName + " AS " + ls_Alias;
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_Alias + "." + loRelation.PrimaryAttributeSchemaName;
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                // The view-side key is ls_Fieldname, which is the ColumnID or
                                // schema name chosen above for the underlying field.
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname;

                                //Process condition constraint
                                if (loRelation.HasPrimaryToRelatedCondition)
                                {
                                    //For master-subdetail or cascade relationship, PIC is actually pointing to master or cascade
                                    //the alias of join is a workaround--One Entity Multiple Joins
                                    if (loRelation.PICEntitySchemaName == loLookupEntity.SchemaName)
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_Alias + "." + loRelation.PICAttributeSchemaName;
                                    else
                                    {
                                        // When the condition column belongs to the current entity
                                        // rather than the lookup entity, it is read from the
                                        // entity view. Its ColumnID is used when the column is
                                        // selected, because the entity view exposes selected
                                        // columns under their ColumnIDs.
                                        if (loColums.Exist(loRelation.PICAttributeSchemaName))
                                        {
                                            ls_Tablename = loColums.Item(loRelation.PICAttributeSchemaName).ColumnID;
                                        }
                                        else
                                        {
                                            ls_Tablename = loRelation.PICAttributeSchemaName;
                                        }
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + ls_Tablename;
                                    }
                                    // The text from ConditionOperatorToString and PIConditionValue
                                    // are appended as they are; no quoting is added here.
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                }

                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                            }
                            else //straight lookup or lookupdf
                            {
                                // Otherwise the primary-name field comes from another entity. That
                                // entity, found by the field's EntityID, is the table that gets
                                // joined.
                                loLookupEntity = poDB.Schema.Entities.Item(loLookupKeyField.EntityID.ToString()); // we have no way to tell whether it is a mv field or not					

                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + "." + loLookupKeyField.SchemaName + " AS " + Box(loColumn.ColumnID);
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loLookupEntity.SchemaName + " AS " + ls_Alias;
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                // For folders (type code 6) and for type codes 2 and -2, the
                                // lookup side is keyed by its DocumentID column.
                                if (loLookupEntity.EntityTypeCode == 6) //it is a folder
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_Alias + ".DocumentID";
                                }
                                else if (loLookupEntity.EntityTypeCode == 2 || loLookupEntity.EntityTypeCode == -2)	//may be datatable or dataobject or custom object	
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_Alias + ".DocumentID";
                                }

                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                // Same view-side key as in the primary-name branch.
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname;

                                //Process condition constraint
                                if (loRelation.HasPrimaryToRelatedCondition)
                                {
                                    //For master-subdetail or cascade relationship, PIC is actually pointing to master or cascade
                                    //the alias of join is a workaround--One Entity Multiple Joins
                                    if (loRelation.PICEntitySchemaName == loLookupEntity.SchemaName)
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_Alias + "." + loRelation.PICAttributeSchemaName;
                                    else
                                    {
                                        // Same condition-column handling as in the primary-name
                                        // branch.
                                        if (loColums.Exist(loRelation.PICAttributeSchemaName))
                                        {
                                            ls_Tablename = loColums.Item(loRelation.PICAttributeSchemaName).ColumnID;
                                        }
                                        else
                                        {
                                            ls_Tablename = loRelation.PICAttributeSchemaName;
                                        }
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + ls_Tablename;
                                    }
                                    // Operator and value are appended unquoted, as above.
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                }

                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                            }
                        }
                    }
                    else
                    {
                        if (eFieldType == DBFieldTypeEnum.ftEnumerator)
                        {
                            // Enumerator values get their label by joining tblStringData on both
                            // the enum type name and the stored value. Datalabel replaces the raw
                            // value under the ColumnID; for example, column c4 gets alias c4enum.
                            ls_Alias = loColumn.ColumnID + "enum";
                            loEnumField = (CFieldEnumerator)loOriginalField;
                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblStringData AS " + ls_Alias;
                            // The enum type name is embedded through DBStringW, not concatenated
                            // raw.
                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (" + ls_Alias + ".EnumTypeName = " + DBStringW(loEnumField.EnumTypeName, false, 255);
                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_Alias + ".DataValue = " + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname + "))";
                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + ".Datalabel AS " + Box(loColumn.ColumnID);
                            ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                        }
                        else
                        {
                            // Creator and editor fields hold audit IDs, which are resolved to
                            // UserFullName through tblUserAudit.
                            if (eFieldType == DBFieldTypeEnum.ftCreator)
                            {
                                ls_Alias = loColumn.ColumnID + "lkup";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + ls_Alias;
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (" + ls_Alias + ".AuditID = " + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname + "))";
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + ".UserFullName AS " + Box(loColumn.ColumnID);
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                            }
                            else if (eFieldType == DBFieldTypeEnum.ftEditor)
                            {
                                ls_Alias = loColumn.ColumnID + "lkup";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + ls_Alias;
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (" + ls_Alias + ".AuditID = " + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname + "))";
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + ".UserFullName AS " + Box(loColumn.ColumnID);
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                            }
                            else if (eFieldType == DBFieldTypeEnum.ftOwner)
                            {
                                // Owner fields hold a group ID when the mask is lmOwningGroup and
                                // a user ID otherwise. The joined table and the name column follow
                                // that mask.
                                ls_Alias = loColumn.ColumnID + "lkup";
                                if (((CFieldOwner)loOriginalField).OwnerTypeMask == OwnerTypeMaskEnum.lmOwningGroup)
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblGroups AS " + ls_Alias;
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (" + ls_Alias + ".GroupID = " + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname + "))";
                                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + ".GroupName AS " + Box(loColumn.ColumnID);
                                }
                                else
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUsers AS " + ls_Alias;
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (" + ls_Alias + ".UserID = " + ls_ENTITY_VIEW_NAME + "." + ls_Fieldname + "))";
                                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_Alias + ".UserFullName AS " + Box(loColumn.ColumnID);
                                }
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                            }
                        }
                    }
                }
                else
                {
                    // Plain fields pass through. The entity view reads them by ColumnID, and the
                    // derived select reads them from the owning alias (entity name plus join ID);
                    // with an empty join ID this gives, for example, tblDocument.Title AS c1.
                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loColumn.ColumnID);
                    ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + loField.EntityName + lsJoinID + "." + Box(loField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                }
            }

            //
            //construct join
            int ln_Count = loEntityList.Count;
            // Adds one INNER JOIN per key in loEntityList. Each ties a table to this join ID's OID
            // column in the derived view: OID for the root, J2OID for join J2.
            for (int ln_Pos = 0; ln_Pos < ln_Count; ln_Pos++)
            {
                // The stored field ID leads back to the owning entity name.
                loField = loFieldList.Item(loEntityList.Item(ln_Pos));
                ls_Alias = loField.EntityName + lsJoinID;
                // tblDocVersions is joined by DocumentID only when the queried entity is not
                // itself tblDocVersions. This name test ignores case.
                if (string.Compare(loField.EntityName, "tblDocVersions", true) == 0 && loEntity.SchemaName != "tblDocVersions")
                {
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocVersions AS " + ls_Alias;
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " ON (" + ls_Alias + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                else if (string.Compare(loField.EntityName, "tblDocument", true) == 0)
                {
                    // tblDocument rows are keyed by DocumentID.
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocument AS " + ls_Alias;
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " ON (" + ls_Alias + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                else
                {
                    // Any other owning entity causes a join to the queried entity's own table,
                    // aliased as its schema name plus the join ID and keyed by its primary key.
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN " + loEntity.SchemaName + " AS " + loEntity.SchemaName + lsJoinID;
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " ON (" + loEntity.SchemaName + lsJoinID + "." + loEntity.Attributes.PrimaryKey.SchemaName + "= " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                // One "(" per INNER JOIN, matching the "))" that ends each join.
                ls_DERIVED_TABLE_JOIN_OB = ls_DERIVED_TABLE_JOIN_OB + "(";
            }
        }

        //For ViewMgr - All Attributes
        private string GetDataListView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
        {
            // Returns the list view SQL for one entity. Every own field (not inherited, not
            // virtual) is passed through. With csAllAttribute, enumerator and lookup fields also
            // get a readable <field>Name column through a numbered LEFT JOIN, and secured tables
            // get creator, owner, owning group and modifier names. Other column sets emit NULL for
            // those extra columns under the same names. The finished SQL is cached.
            string ls_VIEW_ENTITY_ATTRIBUTES = string.Empty;
            string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
            string ls_SUPPLEMENTARY_JOIN = string.Empty;
            string ls_ENTITY_ATTRIBUTES = string.Empty;
            string ls_DERIVED_TABLE_JOIN = string.Empty;
            string ls_ENTITY_VIEW_NAME = string.Empty;
            string ls_DERIVED_VIEW_NAME = string.Empty;
            CEntity loRelatedEntity = null;
            IField loPrimaryKeyField = null;
            IRelationalView loRelation = null;
            CFieldLookup loLookupField = null;
            CFieldEnumerator loEnumField = null;
            // Counter shared by enumerator and lookup joins, so every numbered alias is unique.
            // For example, an enum field followed by a lookup on tblCustomer gives tblStringData1
            // and then tblCustomer2.
            int iLabelColNr = 0;
            //for virtual entity
            string ls_Entity_schemaname = string.Empty;
            // Virtual entities (negative type code) use the mapped schema name for both view names
            // and for the joined table.
            if (poEntity.EntityTypeCode < 0)
            {
                ls_Entity_schemaname = moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName);
            }
            else
                ls_Entity_schemaname = poEntity.SchemaName;


            //check whether enum_lookup view is in cache or not
            string ls_DATALIST_SQL = moPHCache.GetValue(poEntity.EntityTypeCode + "-" + poEntity.Attributes.Count + "-" + Convert.ToInt32(peColumnset), null);
            // The cache key is type code, attribute count and column set number, such as
            // "1005-12-1", so adding or removing attributes gives a new key. An empty or null
            // cached value counts as a miss and the SQL is rebuilt.
            if (string.IsNullOrEmpty(ls_DATALIST_SQL))
            {
                ls_DATALIST_SQL = VIEW_DATALIST_SQL_TEMPLATE;

                #region common part for no matter else
                iLabelColNr = 0;
                ls_DERIVED_VIEW_NAME = "v_" + ls_Entity_schemaname; //was vtblDataView
                ls_ENTITY_VIEW_NAME = "v" + ls_Entity_schemaname;

                // The entity's table joins the derived view where its primary key equals the
                // view's OID column. This view builds no derived-join bracket string.
                ls_DERIVED_TABLE_JOIN = " INNER JOIN " + ls_Entity_schemaname + " ON (" + ls_Entity_schemaname + "." + poEntity.Attributes.PrimaryKey.SchemaName + "=" + ls_DERIVED_VIEW_NAME + ".OID)";

                #endregion

                foreach (IField loField in poEntity.Attributes)
                {
                    // Inherited and virtual fields are skipped; only the entity's own stored
                    // columns enter the list.
                    if (!loField.IsInherited && !loField.IsVirtual)
                    {
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loField.SchemaName);
                        ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + ls_Entity_schemaname + "." + Box(loField.SchemaName) + " AS " + Box(loField.SchemaName);

                        if (loField.FieldType == DBFieldTypeEnum.ftEnumerator)
                        {
                            loEnumField = (CFieldEnumerator)loField;
                            // Only the full column set builds the label join. Compact views keep a
                            // <field>Name column by selecting NULL in the derived view.
                            if (peColumnset == ColumnSetEnum.csAllAttribute)
                            {
                                iLabelColNr++;
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + Box("tblStringData" + iLabelColNr.ToString()) + ".DataLabel AS " + Box(loField.SchemaName + "Name");
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                                // The join matches both the enum type name and the stored value,
                                // so a label from another enum type with the same value is not
                                // picked.
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " " + "LEFT JOIN tblStringData AS tblStringData" + iLabelColNr.ToString() + " ON (tblStringData" + iLabelColNr.ToString() + ".EnumTypeName = " + DBStringW(loEnumField.EnumTypeName, false, 255) + " AND tblStringData" + iLabelColNr.ToString() + ".DataValue = " + ls_ENTITY_VIEW_NAME + "." + Box(loEnumField.SchemaName) + "))";
                            }
                            else
                            {
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loField.SchemaName + "Name");
                                ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + "NULL AS " + Box(loField.SchemaName + "Name");
                            }
                            loEnumField = null;
                        }
                        else
                        {
                            //
                            //handle lookup
                            //
                            if (loField.FieldType == DBFieldTypeEnum.ftLookup)
                            {
                                loLookupField = (CFieldLookup)loField;
                                // Lookups of type lmCustomEntity get neither a label join nor a
                                // NULL placeholder.
                                if (loLookupField.LookupTypeMask != LookupTypeMaskEnum.lmCustomEntity)
                                {
                                    if (peColumnset == ColumnSetEnum.csAllAttribute)
                                    {
                                        iLabelColNr++;
                                        loRelatedEntity = poDB.Schema.Entities.GetEntityByTypeCode(loLookupField.ReferencedEntityTypeCode);
                                        loPrimaryKeyField = loRelatedEntity.Attributes.PrimaryNameKey;
                                        loRelation = poEntity.Relationship.GetRelationByAttribute(loRelatedEntity.Name,
                                            loRelatedEntity.Attributes.PrimaryKey.FieldName, poEntity.Name, loLookupField.FieldName, "");

                                        // When the primary-name field belongs to the related
                                        // entity itself, that table is joined directly and its
                                        // name field becomes <field>Name.
                                        if (loPrimaryKeyField.EntityID == loRelatedEntity.OID) //PRIMARYNAME key
                                        {
                                            //
                                            //View will be added to is full version eg vtblview
                                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + loRelatedEntity.SchemaName + iLabelColNr.ToString() + "." + loPrimaryKeyField.SchemaName + " AS " + loField.SchemaName + "Name";
                                            ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loRelatedEntity.SchemaName + " AS " + loRelatedEntity.SchemaName + iLabelColNr.ToString();
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                            // The left side is built from the relation's primary
                                            // entity schema name plus the same counter. The right
                                            // side reads the lookup field's value from the entity
                                            // view.
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelation.PrimaryEntitySchemaName + iLabelColNr.ToString() + "." + loRelation.PrimaryAttributeSchemaName;
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + loRelation.RelatedAttributeSchemaName;

                                            //Process condition constraint
                                            if (loRelation.HasPrimaryToRelatedCondition)
                                            {
                                                // The condition column comes from the numbered alias
                                                // when the relation's condition entity is the
                                                // related entity, and from the entity view
                                                // otherwise. The operator and value are then
                                                // appended as given.
                                                if (loRelation.PICEntitySchemaName == loRelatedEntity.SchemaName)
                                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + loRelation.PICEntitySchemaName + iLabelColNr.ToString() + "." + loRelation.PICAttributeSchemaName;
                                                else
                                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + loRelation.PICAttributeSchemaName;

                                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                            }

                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                                        }
                                        else //straight lookup or lookupdf
                                        {
                                            // Otherwise the primary-name field lives on another
                                            // entity, which is found by its EntityID and joined
                                            // instead.
                                            loRelatedEntity = poDB.Schema.Entities.Item(loPrimaryKeyField.EntityID.ToString()); // we have no way to tell whether it is a mv field or not					
                                                                                                                                //
                                                                                                                                //View will be added to is full version eg vtblview
                                                                                                                                //
                                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + loRelatedEntity.SchemaName + iLabelColNr.ToString() + "." + loPrimaryKeyField.SchemaName + " AS " + loField.SchemaName + "Name";
                                            ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loRelatedEntity.SchemaName + " AS " + loRelatedEntity.SchemaName + iLabelColNr.ToString();
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                            // For folders (type code 6) and for type codes 2 and
                                            // -2, the joined side is keyed by DocumentID.
                                            if (loRelatedEntity.EntityTypeCode == 6) //it is a folder
                                            {
                                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelatedEntity.SchemaName + iLabelColNr.ToString() + ".DocumentID";
                                            }
                                            else if (loRelatedEntity.EntityTypeCode == 2 || loRelatedEntity.EntityTypeCode == -2)	//may be datatable or dataobject or custom object	
                                            {
                                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelatedEntity.SchemaName + iLabelColNr.ToString() + ".DocumentID";
                                            }

                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + loRelation.RelatedAttributeSchemaName;

                                            //Process condition constraint
                                            if (loRelation.HasPrimaryToRelatedCondition)
                                            {
                                                if (loRelation.PICEntitySchemaName == loRelatedEntity.SchemaName)
                                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + loRelation.PICEntitySchemaName + iLabelColNr.ToString() + "." + loRelation.PICAttributeSchemaName;
                                                else
                                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + loRelation.PICAttributeSchemaName;

                                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                            }

                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                                        }
                                    }
                                    else
                                    {
                                        // Compact column set: the same NULL placeholder pattern as
                                        // for enumerators.
                                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + loField.SchemaName + "Name";
                                        ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + "NULL AS " + loField.SchemaName + "Name";
                                    }
                                }
                            }
                        }
                    }
                }

                //
                //security
                //
                if (poEntity.IsSecured && poEntity.EntityType == EntityTypeEnum.etTable)
                {
                    // Secured table entities get four name columns. The full set resolves them
                    // through joins; other sets emit NULL under the same aliases.
                    if (peColumnset == ColumnSetEnum.csAllAttribute)
                    {
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",Creator.UserFullName AS CreatorIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",Owner.UserFullName AS OwnerIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",OwningGroup.GroupName AS OwningGroupIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",ModifiedBy.UserFullName AS ModifiedByUserIDName";

                        // Four "(" for the four joins below. Each of those joins ends with a
                        // single ")" because its ON clause has no brackets of its own.
                        ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "((((";

                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS Creator";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON Creator.AuditID = " + ls_ENTITY_VIEW_NAME + ".CreatorID) ";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUsers AS Owner";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON Owner.UserID = " + ls_ENTITY_VIEW_NAME + ".OwnerID) ";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS ModifiedBy";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON ModifiedBy.AuditID = " + ls_ENTITY_VIEW_NAME + ".ModifiedByUserID) ";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblGroups AS OwningGroup";
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON OwningGroup.GroupID = " + ls_ENTITY_VIEW_NAME + ".OwningGroupID) ";
                    }
                    else
                    {
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",NULL AS CreatorIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",NULL AS OwnerIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",NULL AS OwningGroupIDName";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ",NULL AS ModifiedByUserIDName";
                    }
                }

                // Each entry starts with a comma, and the first one is dropped here. This needs
                // both lists to be non-empty, which means the entity needs at least one own stored
                // field.
                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES.Substring(1);
                ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES.Substring(1);

                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%ENTITY_VIEW_NAME", ls_ENTITY_VIEW_NAME);
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%DERIVED_VIEW_NAME", ls_DERIVED_VIEW_NAME);
                // The _OB placeholder is replaced before its shorter prefix, as in GetCustomView.
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%ENTITY_ATTRIBUTES", ls_ENTITY_ATTRIBUTES);
                ls_DATALIST_SQL = ls_DATALIST_SQL.Replace("%VIEW_ENTITY_ATTRIBUTES", ls_VIEW_ENTITY_ATTRIBUTES);

                //added to cache
                moPHCache.SetValue(poEntity.EntityTypeCode + "-" + poEntity.Attributes.Count + "-" + Convert.ToInt32(peColumnset), ls_DATALIST_SQL);
            }

            return ls_DATALIST_SQL;
        }

        /// <summary>
        /// Returns the document type view SQL from the all or compact template. It starts from
        /// vtblDocument joined to the type's own table or its virtual counterpart, and passes each
        /// own field through. With csAllAttribute, each lookup field also gains a &lt;field&gt;Name
        /// column through a numbered LEFT JOIN. Nothing is cached here.
        /// </summary>
        private string GetDocTypeView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
        {
            string ls_VIEW_ENTITY_ATTRIBUTES = string.Empty;
            string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
            string ls_SUPPLEMENTARY_JOIN = string.Empty;
            string ls_ENTITY_ATTRIBUTES = string.Empty;
            string ls_DERIVED_TABLE_JOIN = string.Empty;

            CEntity loRelatedEntity = null;
            IField loPrimaryKeyField = null;
            IRelationalView loRelation = null;
            CFieldLookup loLookupField = null;
            string ls_ENTITY_VIEW_NAME = string.Empty;

            // ls_ENTITY_VIEW_NAME holds the whole template. A column set other than these two
            // leaves it empty, and the method then returns an empty string.
            if (peColumnset == ColumnSetEnum.csAllAttribute)
            {
                ls_ENTITY_VIEW_NAME = VIEW_DOCTYPE_ALL_TEMPLATE;
            }
            else if (peColumnset == ColumnSetEnum.csCompact)
            {
                ls_ENTITY_VIEW_NAME = VIEW_DOCTYPE_COMPACT_TEMPLATE;
            }

            int ln_labelColNr = 0;

            // The derived view is always vtblDocument; lookup keys and conditions read from it.
            string ls_DERIVED_VIEW_NAME = "vtblDocument";
            string ls_Entity_Schemaname = string.Empty;
            // Types whose base type code is 2 join their own table and keep rows with DocumentID
            // above zero. All other types join the mapped virtual table and keep rows with
            // DocumentID below zero.
            if (moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode) == 2)
            {
                ls_Entity_Schemaname = poEntity.SchemaName;
                ls_DERIVED_TABLE_JOIN = " INNER JOIN " + this.Box(ls_Entity_Schemaname) + " ON (" + this.Box(ls_Entity_Schemaname) + "." + this.Box(poEntity.Attributes.PrimaryKey.SchemaName) + "= tblDocument.DocumentID AND tblDocument.DocumentID > 0)";
            }
            else
            {
                ls_Entity_Schemaname = moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName);
                ls_DERIVED_TABLE_JOIN = " INNER JOIN " + this.Box(ls_Entity_Schemaname) + " ON (" + this.Box(ls_Entity_Schemaname) + "." + this.Box(poEntity.Attributes.PrimaryKey.SchemaName) + "= tblDocument.DocumentID AND tblDocument.DocumentID < 0)";
            }

            foreach (IField loField in poEntity.Attributes)
            {
                if (!loField.IsInherited && !loField.IsVirtual)
                {
                    // Entries here end with a comma instead of starting with one, and this method
                    // strips none of them.
                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ls_DERIVED_VIEW_NAME + "." + Box(loField.SchemaName) + ",";
                    ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + Box(ls_Entity_Schemaname) + "." + Box(loField.SchemaName) + " AS " + Box(loField.SchemaName) + ",";

                    //
                    //handle lookup
                    //
                    if (loField.FieldType == DBFieldTypeEnum.ftLookup)
                    {
                        loLookupField = (CFieldLookup)loField;
                        if (loLookupField.LookupTypeMask != LookupTypeMaskEnum.lmCustomEntity)
                        {
                            // Only the full column set builds label joins. The counter numbers the
                            // aliases, so a second lookup, this one on tblCustomer, is aliased
                            // tblCustomer2.
                            if (peColumnset == ColumnSetEnum.csAllAttribute)
                            {
                                ln_labelColNr++;
                                loRelatedEntity = poDB.Schema.Entities.GetEntityByTypeCode(loLookupField.ReferencedEntityTypeCode);
                                loPrimaryKeyField = loRelatedEntity.Attributes.PrimaryNameKey;
                                loRelation = poEntity.Relationship.GetRelationByAttribute(loRelatedEntity.Name,
                                    loRelatedEntity.Attributes.PrimaryKey.FieldName, poEntity.Name, loLookupField.FieldName, "");

                                // The same two cases as in GetDataListView: either the name field
                                // is on the related entity itself, or it is on the entity given by
                                // its EntityID.
                                if (loPrimaryKeyField.EntityID == loRelatedEntity.OID) //PRIMARYNAME key
                                {
                                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + loRelatedEntity.SchemaName + ln_labelColNr.ToString() + "." + loPrimaryKeyField.SchemaName + " AS " + loField.SchemaName + "Name,";
                                    ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loRelatedEntity.SchemaName + " AS " + loRelatedEntity.SchemaName + ln_labelColNr.ToString();
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelation.PrimaryEntitySchemaName + ln_labelColNr.ToString() + "." + loRelation.PrimaryAttributeSchemaName;
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                    // The lookup value is read from vtblDocument, not from an
                                    // entity view.
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_DERIVED_VIEW_NAME + "." + loRelation.RelatedAttributeSchemaName;

                                    //Process condition constraint
                                    if (loRelation.HasPrimaryToRelatedCondition)
                                    {
                                        // The condition column comes from the numbered alias when
                                        // the relation's condition entity is the related entity,
                                        // and from vtblDocument otherwise.
                                        if (loRelation.PICEntitySchemaName == loRelatedEntity.SchemaName)
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + loRelation.PICEntitySchemaName + ln_labelColNr.ToString() + "." + loRelation.PICAttributeSchemaName;
                                        else
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_DERIVED_VIEW_NAME + "." + loRelation.PICAttributeSchemaName;

                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                    }
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                                }
                                else //straight lookup or lookupdf
                                {
                                    // Otherwise the entity that owns the name field is the one
                                    // joined.
                                    loRelatedEntity = poDB.Schema.Entities.Item(loPrimaryKeyField.EntityID.ToString()); // we have no way to tell whether it is a mv field or not					
                                                                                                                        //
                                                                                                                        //View will be added to is full version eg vtblview
                                                                                                                        //
                                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + loRelatedEntity.SchemaName + ln_labelColNr.ToString() + "." + loPrimaryKeyField.SchemaName + " AS " + loField.SchemaName + "Name,";
                                    ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";

                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + loRelatedEntity.SchemaName + " AS " + loRelatedEntity.SchemaName + ln_labelColNr.ToString();
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " ON (";
                                    // Folders (6) and type codes 2 and -2 are keyed by DocumentID.
                                    if (loRelatedEntity.EntityTypeCode == 6) //it is a folder
                                    {
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelatedEntity.SchemaName + ln_labelColNr.ToString() + ".DocumentID";
                                    }
                                    else if (loRelatedEntity.EntityTypeCode == 2 || loRelatedEntity.EntityTypeCode == -2) //may be datatable or dataobject or custom object	
                                    {
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + loRelatedEntity.SchemaName + ln_labelColNr.ToString() + ".DocumentID";
                                    }

                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_DERIVED_VIEW_NAME + "." + loRelation.RelatedAttributeSchemaName;

                                    //Process condition constraint
                                    if (loRelation.HasPrimaryToRelatedCondition)
                                    {
                                        if (loRelation.PICEntitySchemaName == loRelatedEntity.SchemaName)
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + loRelation.PICEntitySchemaName + ln_labelColNr.ToString() + "." + loRelation.PICAttributeSchemaName;
                                        else
                                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_DERIVED_VIEW_NAME + "." + loRelation.PICAttributeSchemaName;

                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
                                    }
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                                }
                            }
                            else
                            {
                                // Compact set: the view reads <field>Name from vtblDocument, and
                                // the derived list gets NULL under that name.
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + ls_DERIVED_VIEW_NAME + "." + loField.SchemaName + "Name,";
                                ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "NULL" + " AS " + loField.SchemaName + "Name,";
                            }
                        }
                    }
                }
            }

            // The _OB placeholder goes first so that the shorter %SUPPLEMENTARY_JOIN does not
            // match inside it.
            ls_ENTITY_VIEW_NAME = ls_ENTITY_VIEW_NAME.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
            ls_ENTITY_VIEW_NAME = ls_ENTITY_VIEW_NAME.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
            ls_ENTITY_VIEW_NAME = ls_ENTITY_VIEW_NAME.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
            ls_ENTITY_VIEW_NAME = ls_ENTITY_VIEW_NAME.Replace("%ENTITY_ATTRIBUTES", ls_ENTITY_ATTRIBUTES);
            ls_ENTITY_VIEW_NAME = ls_ENTITY_VIEW_NAME.Replace("%VIEW_ENTITY_ATTRIBUTES", ls_VIEW_ENTITY_ATTRIBUTES);
            return ls_ENTITY_VIEW_NAME;
        }
    }
}
