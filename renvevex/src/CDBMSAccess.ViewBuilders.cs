/*
 * Builds SELECT text for database views by filling placeholder tokens in SQL templates with column
 * lists, join chains and counts of opening parentheses. Custom views start at GetCustomView, which
 * hands the root entity's columns and then each join tree to GetCustomViewByJoin and
 * GetCustomViewByEntity. All three methods build the same six strings, which are passed by ref.
 * GetDataListView builds one list view per entity and column set, resolving enumeration, lookup
 * and owner fields to display names, and keeps the result in moPHCache. GetDocTypeView builds a
 * document-type view over vtblDocument, choosing the real or the virtual table by base type code.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMSAccess : IDBAdaptor
    {
        /// <summary>
        /// Returns the finished custom view SQL for poQuery. It resolves the root entity, lets the
        /// helper methods append to six shared fragment strings, then strips their leading commas
        /// and substitutes them into VIEW_CUSTOM_SQL_TEMPLATE.
        /// </summary>
        private string GetCustomView(IDB poDB, CQuery poQuery)
        {
            string sCHECK_SCHEMA = string.Empty;
            CEntity oEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
            // A negative EntityTypeCode selects the virtual schema name returned by moddmsHelper,
            // so both view names below are derived from that name rather than from the entity's
            // own SchemaName.
            if (oEntity.EntityTypeCode < 0)
            {
                sCHECK_SCHEMA = moddmsHelper.GetVirtualEntitySchemaName(oEntity.SchemaName);
            }
            else
            {
                sCHECK_SCHEMA = oEntity.SchemaName;
            }
            string sSQL = VIEW_CUSTOM_SQL_TEMPLATE;
            // The derived view is prefixed "v_" and the entity view "v". For a schema "tblX" these
            // are v_tblX and vtblX. Unlike GetDataListView, neither name is passed through Box
            // here.
            string sDERIVED_VIEW_NAME = "v_" + sCHECK_SCHEMA;
            string sENTITY_VIEW_NAME = "v" + sCHECK_SCHEMA;
            string sVIEW_ENTITY_ATTRIBUTES = string.Empty;
            string sDERIVED_TABLE_JOIN_OB = string.Empty;
            string sDERIVED_TABLE_JOIN = string.Empty;
            string sENTITY_ATTRIBUTES = string.Empty;
            string sSUPPLEMENTARY_JOIN_OB = string.Empty;
            string sSUPPLEMENTARY_JOIN = string.Empty;
            // The root entity's columns go first, with an empty join ID. Their table aliases are
            // then the bare entity names, and their derived-table joins compare against the
            // derived view's plain OID column.
            GetCustomViewByEntity(poDB,
            poQuery.Columns,
            "",
            oEntity,
            sDERIVED_VIEW_NAME,
            sENTITY_VIEW_NAME,
            ref sVIEW_ENTITY_ATTRIBUTES,
            ref sDERIVED_TABLE_JOIN_OB,
            ref sDERIVED_TABLE_JOIN,
            ref sENTITY_ATTRIBUTES,
            ref sSUPPLEMENTARY_JOIN_OB,
            ref sSUPPLEMENTARY_JOIN);
            // Each top-level join is walked recursively. Every call appends to the same ref
            // strings, so the fragments come out in traversal order.
            foreach (CJoinExpression oJoin in poQuery.Joins)
            {
                GetCustomViewByJoin(poDB,
                oJoin,
                oEntity,
                sDERIVED_VIEW_NAME,
                sENTITY_VIEW_NAME,
                ref sVIEW_ENTITY_ATTRIBUTES,
                ref sDERIVED_TABLE_JOIN_OB,
                ref sDERIVED_TABLE_JOIN,
                ref sENTITY_ATTRIBUTES,
                ref sSUPPLEMENTARY_JOIN_OB,
                ref sSUPPLEMENTARY_JOIN);
            }
            // Every fragment begins with a comma, so the first character is dropped. The empty
            // check lets a query with no columns pass through without Substring failing.
            sVIEW_ENTITY_ATTRIBUTES = string.IsNullOrEmpty(sVIEW_ENTITY_ATTRIBUTES) ? sVIEW_ENTITY_ATTRIBUTES : sVIEW_ENTITY_ATTRIBUTES.Substring(1);
            sENTITY_ATTRIBUTES = string.IsNullOrEmpty(sENTITY_ATTRIBUTES) ? sENTITY_ATTRIBUTES : sENTITY_ATTRIBUTES.Substring(1);
            // The order of replacement matters. "%SUPPLEMENTARY_JOIN" is a prefix of
            // "%SUPPLEMENTARY_JOIN_OB", so the _OB token must be replaced first or its leading
            // part would be consumed and leave a stray "_OB". The same holds for the derived-table
            // pair.
            sSQL = sSQL.Replace("%ENTITY_VIEW_NAME", sENTITY_VIEW_NAME);
            sSQL = sSQL.Replace("%DERIVED_VIEW_NAME", sDERIVED_VIEW_NAME);
            sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN_OB", sSUPPLEMENTARY_JOIN_OB);
            sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN", sSUPPLEMENTARY_JOIN);
            sSQL = sSQL.Replace("%DERIVED_TABLE_JOIN_OB", sDERIVED_TABLE_JOIN_OB);
            sSQL = sSQL.Replace("%DERIVED_TABLE_JOIN", sDERIVED_TABLE_JOIN);
            sSQL = sSQL.Replace("%ENTITY_ATTRIBUTES", sENTITY_ATTRIBUTES);
            sSQL = sSQL.Replace("%VIEW_ENTITY_ATTRIBUTES", sVIEW_ENTITY_ATTRIBUTES);
            return sSQL;
        }

        /// <summary>
        /// Handles one node of the join tree. It picks the entity on the far side of the join from
        /// loParentEntity, processes the node's child joins with that entity as their parent, and
        /// then adds this node's own columns, aliased by its JoinID.
        /// </summary>
        private void GetCustomViewByJoin(IDB poDB,
        CJoinExpression loJoin,
        CEntity loParentEntity,
        string ls_DERIVED_VIEW_NAME,
        string ls_ENTITY_VIEW_NAME,
        ref string ls_VIEW_ENTITY_ATTRIBUTES,
        ref string ls_DERIVED_TABLE_JOIN_OB,
        ref string ls_DERIVED_TABLE_JOIN,
        ref string ls_ENTITY_ATTRIBUTES,
        ref string ls_SUPPLEMENTARY_JOIN_OB,
        ref string ls_SUPPLEMENTARY_JOIN)
        {
            CEntity loEntity = null;
            // The names are compared exactly and case-sensitively. If the parent matches
            // PrimaryEntityName the join leads to the related entity; any other parent is treated
            // as the related side, and the primary entity is used.
            if (string.Compare(loParentEntity.Name, loJoin.PrimaryEntityName) == 0)
            {
                loEntity = poDB.Schema.Entities.GetEntityByName(loJoin.RelatedEntityName);
            }
            else
            {
                loEntity = poDB.Schema.Entities.GetEntityByName(loJoin.PrimaryEntityName);
            }
            // Children are handled before this node's own columns. A nested join's SELECT items
            // and JOIN clauses therefore appear in the strings ahead of its parent join's.
            foreach (CJoinExpression oJoin in loJoin.Joins)
            {
                GetCustomViewByJoin(poDB,
                oJoin,
                loEntity,
                ls_DERIVED_VIEW_NAME,
                ls_ENTITY_VIEW_NAME,
                ref ls_VIEW_ENTITY_ATTRIBUTES,
                ref ls_DERIVED_TABLE_JOIN_OB,
                ref ls_DERIVED_TABLE_JOIN,
                ref ls_ENTITY_ATTRIBUTES,
                ref ls_SUPPLEMENTARY_JOIN_OB,
                ref ls_SUPPLEMENTARY_JOIN);
            }
            // loJoin.JoinID becomes the alias suffix. For a JoinID "J2" on tblFoo, the table alias
            // is Box("tblFoo" + "J2") and the derived join compares against the derived view's
            // "J2OID" column.
            GetCustomViewByEntity(poDB,
            loJoin.Columns,
            loJoin.JoinID,
            loEntity,
            ls_DERIVED_VIEW_NAME,
            ls_ENTITY_VIEW_NAME,
            ref ls_VIEW_ENTITY_ATTRIBUTES,
            ref ls_DERIVED_TABLE_JOIN_OB,
            ref ls_DERIVED_TABLE_JOIN,
            ref ls_ENTITY_ATTRIBUTES,
            ref ls_SUPPLEMENTARY_JOIN_OB,
            ref ls_SUPPLEMENTARY_JOIN);
        }

        /// <summary>
        /// Adds SELECT items and JOIN clauses for one entity's chosen columns. Plain columns pass
        /// straight through both view levels. Virtual columns are resolved to a display name by a
        /// LEFT JOIN keyed on their base field. Each table that owns a chosen field gets one INNER
        /// JOIN to the derived view.
        /// </summary>
        private void GetCustomViewByEntity(IDB poDB,
        CViewColumns loColums,
        string lsJoinID,
        CEntity loEntity,
        string ls_DERIVED_VIEW_NAME,
        string ls_ENTITY_VIEW_NAME,
        ref string ls_VIEW_ENTITY_ATTRIBUTES,
        ref string ls_DERIVED_TABLE_JOIN_OB,
        ref string ls_DERIVED_TABLE_JOIN,
        ref string ls_ENTITY_ATTRIBUTES,
        ref string ls_SUPPLEMENTARY_JOIN_OB,
        ref string ls_SUPPLEMENTARY_JOIN)
        {
            CEntity oReferencedEntity = null;
            IField oTableTopField = null;
            IField oReferencedEntityPrimaryNameField = null;
            IRelationalView oRelation = null;
            string lsTABLE_ALIAS = string.Empty;
            string lsCondAlias = string.Empty;
            IField oField = null;
            CFieldLookup oLookupField = null;
            string LsPrimaryAttributeSchemaName = string.Empty;
            string sEntitySchema = string.Empty;
            // An entity with no chosen columns adds nothing at all, not even its INNER JOIN to the
            // derived view.
            if (loColums.Count == 0)
            {
                return;
            }
            CFieldList oFieldList = loEntity.Attributes;
            // Keyed by the table name that owns each chosen field. The loop at the end walks these
            // entries to emit the INNER JOINs, so fields from an inherited table bring in that
            // table as well.
            CKeyValueList oSchema = new CKeyValueList();
            foreach (CColumn loColumn in loColums)
            {
                // ColumnName is looked up as an attribute schema name. The column's ColumnID, not
                // the schema name, becomes the output alias everywhere below.
                IField oEntityField = oFieldList.GetAttributeBySchemaName(loColumn.ColumnName);
                if (oEntityField.IsInherited)
                {
                    oSchema.SetValue(oEntityField.EntityName, oEntityField.FieldID.ToString());
                }
                else
                {
                    oSchema.SetValue(oEntityField.EntityName, oEntityField.FieldID.ToString());
                }
                // A virtual field has no stored value of its own. Its value is derived from the
                // base field given by AttributeOf, so the code joins on that base field's value.
                if (oEntityField.IsVirtual)
                {
                    oField = oFieldList.Item(oEntityField.AttributeOf.ToString());
                    // If the base field was also chosen, the entity view exposes it under that
                    // column's ColumnID, and the join must refer to that alias. Otherwise the base
                    // field is added to the inner select under its own schema name so the join can
                    // still reach it.
                    if (loColums.Exist(oField.SchemaName))
                    {
                        LsPrimaryAttributeSchemaName = loColums.Item(oField.SchemaName).ColumnID;
                    }
                    else
                    {
                        ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(oField.EntityName + lsJoinID) + "." + Box(oField.SchemaName) + " AS " + Box(oField.SchemaName);
                        LsPrimaryAttributeSchemaName = oField.SchemaName;
                    }
                    var fieldType = oField.FieldType;
                    // The base field's type picks the name source: the referenced entity for
                    // lookups, tblStringData for enumerations, tblUserAudit for creator and
                    // editor, and tblGroups or tblUsers for owner.
                    if (fieldType == DBFieldTypeEnum.ftLookup)
                    {		//lookup
                        // The alias is the column ID plus a suffix, e.g. ColumnID "C4" gives
                        // Box("C4lkup"). It is unique per column, so two virtual columns over
                        // lookups never clash.
                        lsTABLE_ALIAS = Box(loColumn.ColumnID + "lkup");
                        oLookupField = (CFieldLookup)oField;
                        // With no positive referenced type code there is no entity to join. The
                        // column is then passed through as a plain column from the entity table.
                        if (oLookupField.ReferencedEntityTypeCode <= 0)
                        {
                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loColumn.ColumnID);
                            ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(oEntityField.EntityName + lsJoinID) + "." + Box(oEntityField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                        }
                        else
                        {
                            oReferencedEntity = poDB.Schema.Entities.GetEntityByTypeCode(oLookupField.ReferencedEntityTypeCode);
                            oReferencedEntityPrimaryNameField = oReferencedEntity.Attributes.PrimaryNameKey;
                            // The relation between the referenced entity's primary key and this
                            // lookup field supplies the join columns and any extra join condition
                            // used below.
                            oRelation = loEntity.Relationship.GetRelationByAttribute(oReferencedEntity.Name, oReferencedEntity.Attributes.PrimaryKey.FieldName, loEntity.Name, oLookupField.FieldName);
                            // If the primary-name field belongs to the referenced entity itself,
                            // that entity's table is joined on the relation's primary attribute.
                            if (oReferencedEntityPrimaryNameField.EntityID == oReferencedEntity.OID)
                            {
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + "." + Box(oReferencedEntityPrimaryNameField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                                // One "(" is added to the _OB string for every LEFT JOIN. The
                                // closing "))" below ends both the ON clause and this nesting
                                // level, so the two strings must always grow together.
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(oReferencedEntity.SchemaName) + " AS " + lsTABLE_ALIAS + " ON (";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + lsTABLE_ALIAS + "." + Box(oRelation.PrimaryAttributeSchemaName);
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                // The right side is the base field as the entity view exposes it:
                                // the ColumnID alias when that column was chosen, otherwise the
                                // schema name added earlier.
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName);
                                // An optional extra condition is added. If it sits on the
                                // referenced entity it is qualified by the lookup alias; otherwise
                                // it is read from the entity view, through the chosen column's
                                // alias when that attribute is among the columns.
                                if (oRelation.HasPrimaryToRelatedCondition)
                                {
                                    if (oRelation.PICEntitySchemaName == oReferencedEntity.SchemaName)
                                    {
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + lsTABLE_ALIAS + "." + Box(oRelation.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        if (loColums.Exist(oRelation.PICAttributeSchemaName))
                                        {
                                            lsCondAlias = loColums.Item(oRelation.PICAttributeSchemaName).ColumnID;
                                        }
                                        else
                                        {
                                            lsCondAlias = oRelation.PICAttributeSchemaName;
                                        }
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + Box(lsCondAlias);
                                    }
                                    // The operator text and PIConditionValue are appended as they
                                    // are, so the value must already be valid SQL literal text.
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                }
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                            }
                            else
                            {
                                // The name field lives in another entity, found by the field's
                                // EntityID, and that entity's table is joined instead. Its key
                                // column is taken as DocumentID for type codes 6, 2 and -2.
                                oReferencedEntity = poDB.Schema.Entities.Item(oReferencedEntityPrimaryNameField.EntityID.ToString());
                                ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + "." + Box(oReferencedEntityPrimaryNameField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                                ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(oReferencedEntity.SchemaName) + " AS " + lsTABLE_ALIAS + " ON (";
                                if (oReferencedEntity.EntityTypeCode == 6)
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + lsTABLE_ALIAS + ".DocumentID";
                                }
                                else
                                    if (oReferencedEntity.EntityTypeCode == 2 || oReferencedEntity.EntityTypeCode == -2)
                                {
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + lsTABLE_ALIAS + ".DocumentID";
                                }
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName);
                                if (oRelation.HasPrimaryToRelatedCondition)
                                {
                                    if (oRelation.PICEntitySchemaName == oReferencedEntity.SchemaName)
                                    {
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + lsTABLE_ALIAS + "." + Box(oRelation.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        if (loColums.Exist(oRelation.PICAttributeSchemaName))
                                        {
                                            lsCondAlias = loColums.Item(oRelation.PICAttributeSchemaName).ColumnID;
                                        }
                                        else
                                        {
                                            lsCondAlias = oRelation.PICAttributeSchemaName;
                                        }
                                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + ls_ENTITY_VIEW_NAME + "." + Box(lsCondAlias);
                                    }
                                    ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                }
                                ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
                            }
                        }
                    }
                    else
                        if (fieldType == DBFieldTypeEnum.ftEnumerator)
                    {		//enum
                        // Enumeration labels come from tblStringData. A row matches when both the
                        // enum type name and the stored value agree, and Datalabel becomes the
                        // column.
                        lsTABLE_ALIAS = Box(loColumn.ColumnID + "enum");
                        var oEnumFiled = (CFieldEnumerator)oField;
                        // EnumTypeName is placed inside single quotes as given here, whereas
                        // GetDataListView passes it through DBStringW.
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblStringData AS " + lsTABLE_ALIAS + " ON (" + lsTABLE_ALIAS + ".EnumTypeName = '" + oEnumFiled.EnumTypeName + "' AND " + lsTABLE_ALIAS + ".DataValue = " + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName) + "))";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + ".Datalabel AS " + Box(loColumn.ColumnID);
                        ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                    }
                    else
                        if (fieldType == DBFieldTypeEnum.ftCreator)
                    {		//creator
                        // Creator and editor values are audit IDs, so both join tblUserAudit and
                        // show UserFullName. They differ only in which base field supplies the ID.
                        lsTABLE_ALIAS = Box(loColumn.ColumnID + "lkup");
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + lsTABLE_ALIAS + " ON (" + lsTABLE_ALIAS + ".AuditID = " + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName) + "))";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + ".UserFullName AS " + Box(loColumn.ColumnID);
                        ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                    }
                    else
                        if (fieldType == DBFieldTypeEnum.ftEditor)
                    {		//editor
                        lsTABLE_ALIAS = Box(loColumn.ColumnID + "lkup");
                        ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + lsTABLE_ALIAS + " ON (" + lsTABLE_ALIAS + ".AuditID = " + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName) + "))";
                        ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + ".UserFullName AS " + Box(loColumn.ColumnID);
                        ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                    }
                    else
                        if (fieldType == DBFieldTypeEnum.ftOwner)
                    {		//owner
                        lsTABLE_ALIAS = Box(loColumn.ColumnID + "lkup");
                        // The owner mask picks the lookup. An owning-group field joins tblGroups
                        // for GroupName, and every other owner field joins tblUsers for
                        // UserFullName.
                        if (((CFieldOwner)oField).OwnerTypeMask == OwnerTypeMaskEnum.lmOwningGroup)
                        {
                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblGroups AS " + lsTABLE_ALIAS + " ON (" + lsTABLE_ALIAS + ".GroupID = " + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName) + "))";
                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + ".GroupName AS " + Box(loColumn.ColumnID);
                        }
                        else
                        {
                            ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUsers AS " + lsTABLE_ALIAS + " ON (" + lsTABLE_ALIAS + ".UserID = " + ls_ENTITY_VIEW_NAME + "." + Box(LsPrimaryAttributeSchemaName) + "))";
                            ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + lsTABLE_ALIAS + ".UserFullName AS " + Box(loColumn.ColumnID);
                        }
                        ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
                    }
                }
                else
                {
                    // A plain column is selected from the aliased entity table under its ColumnID,
                    // and the outer select reads it back from the entity view by that same ID.
                    ls_VIEW_ENTITY_ATTRIBUTES = ls_VIEW_ENTITY_ATTRIBUTES + "," + ls_ENTITY_VIEW_NAME + "." + Box(loColumn.ColumnID);
                    ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(oEntityField.EntityName + lsJoinID) + "." + Box(oEntityField.SchemaName) + " AS " + Box(loColumn.ColumnID);
                }
            }

            // One INNER JOIN per owning table connects it to the derived view by the entity's OID
            // column, which is named by the join ID plus "OID". Each join adds one "(" to the
            // derived-table _OB string to match its closing "))".
            for (int liIndex = 0, loopTo = oSchema.Count - 1; liIndex <= loopTo; liIndex++)
            {
                oTableTopField = oFieldList.Item(oSchema.Item(liIndex));
                sEntitySchema = oTableTopField.EntityName + lsJoinID;
                // Fields inherited from tblDocVersions or tblDocument are joined on DocumentID.
                // The tblDocVersions case is skipped when the entity itself is tblDocVersions,
                // which then takes the general branch on its primary key.
                if (string.Compare(oTableTopField.EntityName, "tblDocVersions", true) == 0 && loEntity.SchemaName != "tblDocVersions")
                {
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocVersions AS " + sEntitySchema + " ON (" + sEntitySchema + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                else if (string.Compare(oTableTopField.EntityName, "tblDocument", true) == 0)
                {
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocument AS " + sEntitySchema + " ON (" + sEntitySchema + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                else
                {
                    // This branch always joins loEntity's own table on its primary key, whatever
                    // table the entry names.
                    ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN " + Box(loEntity.SchemaName) + " AS " + Box(loEntity.SchemaName + lsJoinID) + " ON (" +
                        Box(loEntity.SchemaName + lsJoinID) + "." + Box(loEntity.Attributes.PrimaryKey.SchemaName) +
                        "= " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
                }
                ls_DERIVED_TABLE_JOIN_OB = ls_DERIVED_TABLE_JOIN_OB + "(";
            }
        }

        /// <summary>
        /// Returns the list view SQL for an entity and column set. The text is built once per cache
        /// key and then served from moPHCache. csAll resolves enumeration, lookup and owner fields
        /// to names through numbered LEFT JOINs; other column sets emit the same Name columns as
        /// NULL.
        /// </summary>
        private string GetDataListView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
        {
            string sVIEW_ENTITY_ATTRIBUTES = string.Empty;
            string lsSupplementaryJOINTemp = string.Empty;
            string sENTITY_ATTRIBUTES = string.Empty;
            string sDERIVED_VIEW_NAME = string.Empty;
            string sDERIVED_TABLE_JOIN = string.Empty;
            string sENTITY_VIEW_NAME = string.Empty;
            string sSUPPLEMENTARY_JOIN = string.Empty;
            CEntity oEntity;
            IField oPrimaryNameField = null;
            int liJoinCount = 0;
            string sCHECK_SCHEMA = string.Empty;
            // Same schema choice as in GetCustomView: entities with a negative type code use the
            // virtual schema name.
            if (poEntity.EntityTypeCode < 0)
            {
                sCHECK_SCHEMA = moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName);
            }
            else
            {
                sCHECK_SCHEMA = poEntity.SchemaName;
            }
            // The cache key is type code, attribute count and column set, e.g. "12-30-1". Adding
            // or removing an attribute changes the count and so the key. A change that keeps the
            // count the same finds the old cached text.
            string sSQL = moPHCache.GetValue(poEntity.EntityTypeCode.ToString() + "-" + Convert.ToString(poEntity.Attributes.Count) + "-" + ((int)peColumnset).ToString(), null);
            // A null or empty cache value counts as a miss. The whole view is then rebuilt and
            // stored under the same key.
            if (string.IsNullOrEmpty(sSQL))
            {
                sSQL = VIEW_DATALIST_SQL_TEMPLATE;
                liJoinCount = 0;
                sDERIVED_VIEW_NAME = Box("v_" + sCHECK_SCHEMA);
                sENTITY_VIEW_NAME = Box("v" + sCHECK_SCHEMA);
                // The entity table is joined to the derived view on its primary key against OID.
                // This single join has no matching "(" because the method never fills
                // %DERIVED_TABLE_JOIN_OB.
                sDERIVED_TABLE_JOIN = " INNER JOIN " + Box(sCHECK_SCHEMA) + " ON (" +
                    Box(sCHECK_SCHEMA) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) +
                    "=" + sDERIVED_VIEW_NAME + ".OID)";
                sVIEW_ENTITY_ATTRIBUTES = string.Empty;
                sENTITY_ATTRIBUTES = string.Empty;
                lsSupplementaryJOINTemp = string.Empty;
                sSUPPLEMENTARY_JOIN = string.Empty;
                // Only the entity's own stored attributes are listed. Inherited and virtual fields
                // are left out of this view.
                foreach (IField oField in poEntity.Attributes)
                {
                    if (!oField.IsInherited && !oField.IsVirtual)
                    {
                        sVIEW_ENTITY_ATTRIBUTES += "," + sENTITY_VIEW_NAME + "." + Box(oField.SchemaName);
                        sENTITY_ATTRIBUTES += "," + Box(sCHECK_SCHEMA) + "." + Box(oField.SchemaName) + " AS " + Box(oField.SchemaName);
                        // Each enum field gets a companion column named by the field's schema name
                        // plus "Name". With csAll it comes from a numbered tblStringData join;
                        // otherwise it is NULL.
                        if (oField.FieldType == DBFieldTypeEnum.ftEnumerator)
                        {  //enum
                            var oEnumField = (CFieldEnumerator)oField;
                            if (peColumnset == ColumnSetEnum.csAll)
                            {
                                // liJoinCount is shared by enum and lookup joins and gives every
                                // alias a unique number. For example, an enum then a lookup to
                                // tblFoo yield tblStringData1 and tblFoo2.
                                liJoinCount = liJoinCount + 1;
                                sVIEW_ENTITY_ATTRIBUTES += "," + Box("tblStringData" + liJoinCount.ToString()) +
                                ".DataLabel AS " + Box(oField.SchemaName + "Name");
                                lsSupplementaryJOINTemp = lsSupplementaryJOINTemp + "(";
                                sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " LEFT JOIN tblStringData AS tblStringData" +
                                liJoinCount.ToString() + " ON (tblStringData" + liJoinCount.ToString() +
                                ".EnumTypeName = " + DBStringW(oEnumField.EnumTypeName, false, 255) +
                                " AND tblStringData" + liJoinCount.ToString() +
                                ".DataValue = " + sENTITY_VIEW_NAME + "." + Box(oEnumField.SchemaName) + "))";
                            }
                            else
                            {
                                // The outer select still reads the Name column from the entity
                                // view, and the inner select supplies it as NULL. Every column set
                                // thus returns the same column names.
                                sVIEW_ENTITY_ATTRIBUTES = sVIEW_ENTITY_ATTRIBUTES + "," + sENTITY_VIEW_NAME + "." + Box(oField.SchemaName + "Name");
                                sENTITY_ATTRIBUTES = sENTITY_ATTRIBUTES + ",NULL AS " + Box(oField.SchemaName + "Name");
                            }
                        }
                        else
                        {
                            if (oField.FieldType == DBFieldTypeEnum.ftLookup)
                            { //lookup
                                var oLookupField = (CFieldLookup)oField;
                                // Lookups whose mask is lmCustomEntity get no Name column in any
                                // column set. Every other lookup is resolved to its referenced
                                // entity's primary name.
                                if (oLookupField.LookupTypeMask != LookupTypeMaskEnum.lmCustomEntity)
                                {
                                    if (peColumnset == ColumnSetEnum.csAll)
                                    {
                                        liJoinCount = liJoinCount + 1;
                                        oEntity = poDB.Schema.Entities.GetEntityByTypeCode(
                                        oLookupField.ReferencedEntityTypeCode);
                                        oPrimaryNameField = oEntity.Attributes.PrimaryNameKey;
                                        IRelationalView oRelation = poEntity.Relationship.GetRelationByAttribute(oEntity.Name,
                                        oEntity.Attributes.PrimaryKey.FieldName,
                                        poEntity.Name,
                                        oLookupField.FieldName);

                                        // As in the custom view, a name field owned by the
                                        // referenced entity means that entity is joined. Here the
                                        // relation's RelatedAttributeSchemaName on the entity view
                                        // is the join key.
                                        if (oPrimaryNameField.EntityID == oEntity.OID)
                                        {
                                            sVIEW_ENTITY_ATTRIBUTES = sVIEW_ENTITY_ATTRIBUTES + "," + Box(oEntity.SchemaName + liJoinCount.ToString()) + "."
                                            + Box(oPrimaryNameField.SchemaName) + " AS " + Box(oField.SchemaName + "Name");
                                            lsSupplementaryJOINTemp = lsSupplementaryJOINTemp + "(";
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(oEntity.SchemaName) + " AS " + Box(oEntity.SchemaName + liJoinCount.ToString()) + " ON (";
                                            // The left side is built from the relation's primary
                                            // entity schema name plus the join number. It must
                                            // equal the alias given just above for the join to
                                            // resolve.
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + Box(oRelation.PrimaryEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PrimaryAttributeSchemaName);
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " = ";
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + sENTITY_VIEW_NAME + "." + Box(oRelation.RelatedAttributeSchemaName);
                                            if (oRelation.HasPrimaryToRelatedCondition)
                                            {
                                                if (oRelation.PICEntitySchemaName == oEntity.SchemaName)
                                                {
                                                    sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " AND " + Box(oRelation.PICEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PICAttributeSchemaName);
                                                }
                                                else
                                                {
                                                    sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " AND " + sENTITY_VIEW_NAME + "." + Box(oRelation.PICAttributeSchemaName);
                                                }
                                                sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                            }
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + "))";
                                        }
                                        else
                                        {
                                            // The name field belongs to another entity, so that
                                            // entity is joined under a numbered alias. DocumentID
                                            // serves as its key for type codes 6, 2 and -2.
                                            oEntity = poDB.Schema.Entities.Item(oPrimaryNameField.EntityID.ToString());
                                            sVIEW_ENTITY_ATTRIBUTES = sVIEW_ENTITY_ATTRIBUTES + "," + Box(oEntity.SchemaName + liJoinCount.ToString()) + "." + Box(oPrimaryNameField.SchemaName) + " AS " + Box(oField.SchemaName + "Name");
                                            lsSupplementaryJOINTemp = lsSupplementaryJOINTemp + "(";
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(oEntity.SchemaName) + " AS " + Box(oEntity.SchemaName + liJoinCount.ToString()) + " ON (";
                                            if (oEntity.EntityTypeCode == 6)
                                            {
                                                sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + Box(oEntity.SchemaName + liJoinCount.ToString()) + ".DocumentID";
                                            }
                                            else
                                                if (oEntity.EntityTypeCode == 2 || oEntity.EntityTypeCode == -2)
                                            {
                                                sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + oEntity.SchemaName + liJoinCount.ToString() + ".DocumentID";
                                            }
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " = ";
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + sENTITY_VIEW_NAME + "." + Box(oRelation.RelatedAttributeSchemaName);
                                            if (oRelation.HasPrimaryToRelatedCondition)
                                            {
                                                if (oRelation.PICEntitySchemaName == oEntity.SchemaName)
                                                {
                                                    sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " AND " + Box(oRelation.PICEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PICAttributeSchemaName);
                                                }
                                                else
                                                {
                                                    sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " AND " + sENTITY_VIEW_NAME + "." + Box(oRelation.PICAttributeSchemaName);
                                                }
                                                sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                            }
                                            sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + "))";
                                        }
                                    }
                                    else
                                    {
                                        sVIEW_ENTITY_ATTRIBUTES = sVIEW_ENTITY_ATTRIBUTES + "," + sENTITY_VIEW_NAME + "." + Box(oField.SchemaName + "Name");
                                        sENTITY_ATTRIBUTES = sENTITY_ATTRIBUTES + ",NULL AS " + Box(oField.SchemaName + "Name");
                                    }
                                }
                            }
                        }
                    }
                }
                // Only secured entities of the rtBiznetEntity type get the four audit and
                // ownership name columns, filled from fixed joins or set to NULL.
                if (poEntity.IsSecured && poEntity.EntityType == RootEntityTypeEnum.rtBiznetEntity)
                {
                    if (peColumnset == ColumnSetEnum.csAll)
                    {
                        sVIEW_ENTITY_ATTRIBUTES += ",Creator.UserFullName AS CreatorIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",Owner.UserFullName AS OwnerIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",OwningGroup.GroupName AS OwningGroupIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",ModifiedBy.UserFullName AS ModifiedByUserIDName";
                        // Four joins need four "(" in %SUPPLEMENTARY_JOIN_OB. Each join closes
                        // with a single ")" because its ON clause has no parentheses of its own.
                        lsSupplementaryJOINTemp += "((((";
                        sSUPPLEMENTARY_JOIN = sSUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS Creator ON Creator.AuditID = " + sENTITY_VIEW_NAME + ".CreatorID)" +
                        "  LEFT JOIN tblUsers AS Owner ON Owner.UserID = " + sENTITY_VIEW_NAME + ".OwnerID)" +
                        "  LEFT JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = " + sENTITY_VIEW_NAME + ".ModifiedByUserID)" +
                        "  LEFT JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = " + sENTITY_VIEW_NAME + ".OwningGroupID) ";
                    }
                    else
                    {
                        // The other column sets keep the same four column names as NULLs, so
                        // consumers see one shape whatever the column set.
                        sVIEW_ENTITY_ATTRIBUTES += ",NULL AS CreatorIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",NULL AS OwnerIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",NULL AS OwningGroupIDName";
                        sVIEW_ENTITY_ATTRIBUTES += ",NULL AS ModifiedByUserIDName";
                    }
                }
                // There is no empty check here. The entity must yield at least one own,
                // non-virtual attribute, because Substring(1) throws on an empty string.
                sVIEW_ENTITY_ATTRIBUTES = sVIEW_ENTITY_ATTRIBUTES.Substring(1);
                sENTITY_ATTRIBUTES = sENTITY_ATTRIBUTES.Substring(1);
                sSQL = sSQL.Replace("%ENTITY_VIEW_NAME", sENTITY_VIEW_NAME);
                sSQL = sSQL.Replace("%DERIVED_VIEW_NAME", sDERIVED_VIEW_NAME);
                // %SUPPLEMENTARY_JOIN_OB is replaced before %SUPPLEMENTARY_JOIN so the shorter
                // token cannot eat into the longer one.
                sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN_OB", lsSupplementaryJOINTemp);
                sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN", sSUPPLEMENTARY_JOIN);
                sSQL = sSQL.Replace("%DERIVED_TABLE_JOIN", sDERIVED_TABLE_JOIN);
                sSQL = sSQL.Replace("%ENTITY_ATTRIBUTES", sENTITY_ATTRIBUTES);
                sSQL = sSQL.Replace("%VIEW_ENTITY_ATTRIBUTES", sVIEW_ENTITY_ATTRIBUTES);
                // The finished text is stored under the same key it was looked up by, so later
                // calls skip the build.
                moPHCache.SetValue(poEntity.EntityTypeCode.ToString() + "-" + Convert.ToString(poEntity.Attributes.Count) + "-" + ((int)peColumnset).ToString(), sSQL);
            }
            return sSQL;
        }

        /// <summary>
        /// Builds the document-type view from the all or compact template, selecting from
        /// vtblDocument and joining the type's own table by DocumentID. Only csAll adds lookup-name
        /// joins. This view is built again on every call, since it is not cached.
        /// </summary>
        private string GetDocTypeView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
        {
            string sDERIVED_TABLE_JOIN = string.Empty;
            var sSQL = string.Empty;
            // Any column set other than csAll or csCompact leaves sSQL empty, so every Replace
            // returns an empty string and so does the method.
            if (peColumnset == ColumnSetEnum.csAll)
            {
                sSQL = VIEW_DOCTYPE_ALL_TEMPLATE;
            }
            else
            {
                if (peColumnset == ColumnSetEnum.csCompact)
                {
                    sSQL = VIEW_DOCTYPE_COMPACT_TEMPLATE;
                }
            }
           
            int liJoinCount = 0;
            // Outer select items and join conditions name vtblDocument directly. The template has
            // no entity-view placeholder for this view.
            string docVersionView = "vtblDocument";
            string lsTABLE_ALIAS;

            // A base type code of 2 uses the type's real table, restricted to positive
            // DocumentIDs. Any other base code uses the virtual schema name and negative
            // DocumentIDs, so the two never match the same document rows.
            if (moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode) == 2)
            {
                lsTABLE_ALIAS = poEntity.SchemaName;
                sDERIVED_TABLE_JOIN = " INNER JOIN " + Box(lsTABLE_ALIAS) + " ON (" +
                    Box(lsTABLE_ALIAS) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) +
                    "= tblDocument.DocumentID AND tblDocument.DocumentID > 0)";
            }
            else
            {
                lsTABLE_ALIAS = moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName);
                sDERIVED_TABLE_JOIN = " INNER JOIN " + Box(lsTABLE_ALIAS) + " ON (" +
                    Box(lsTABLE_ALIAS) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) +
                    "= tblDocument.DocumentID AND tblDocument.DocumentID < 0)";
            }
            string sVE_SELECT = string.Empty;
            string sDER_SELECT = string.Empty;
            string sDER_SUPPORT_SELECT = string.Empty;
            string sDER_JOIN = string.Empty;
            // Only own, stored attributes are listed. Each select item is followed by a comma that
            // is never stripped, so both lists end with a trailing comma.
            foreach (IField oField in poEntity.Attributes)
            {
                if (!oField.IsInherited && !oField.IsVirtual)
                {
                    // The outer list reads the column from vtblDocument, and the inner list reads
                    // it from the type table under the same schema name.
                    sVE_SELECT = sVE_SELECT + docVersionView + "." + Box(oField.SchemaName) + ",";
                    sDER_SELECT = sDER_SELECT + Box(lsTABLE_ALIAS) + "." + Box(oField.SchemaName) + " AS " + Box(oField.SchemaName) + ",";
                    if (oField.FieldType == DBFieldTypeEnum.ftLookup)
                    { //lookup
                        var oLookupField = (CFieldLookup)oField;
                        if (oLookupField.LookupTypeMask != LookupTypeMaskEnum.lmCustomEntity)
                        {
                            // With csAll, lookups are resolved through numbered LEFT JOINs, and
                            // each one adds one "(" to the support string. Other column sets emit
                            // the Name column as NULL.
                            if (peColumnset == ColumnSetEnum.csAll)
                            {
                                liJoinCount = liJoinCount + 1;
                                var oEntity = poDB.Schema.Entities.GetEntityByTypeCode(oLookupField.ReferencedEntityTypeCode);
                                IField oPrimaryNameField = oEntity.Attributes.PrimaryNameKey;
                                IRelationalView oRelation = poEntity.Relationship.GetRelationByAttribute(oEntity.Name,
                                oEntity.Attributes.PrimaryKey.FieldName,
                                poEntity.Name,
                                oLookupField.FieldName);
                                // The alias logic matches GetDataListView: the referenced entity
                                // is joined when it owns the name field, and otherwise the owning
                                // entity is joined by DocumentID.
                                if (oPrimaryNameField.EntityID == oEntity.OID)
                                {
                                    sVE_SELECT = sVE_SELECT + Box(oEntity.SchemaName + liJoinCount.ToString()) + "." + Box(oPrimaryNameField.SchemaName) + " AS " + Box(oField.SchemaName + "Name") + ",";
                                    sDER_SUPPORT_SELECT = sDER_SUPPORT_SELECT + "(";
                                    sDER_JOIN = sDER_JOIN + " LEFT JOIN " + Box(oEntity.SchemaName) + " AS " + Box(oEntity.SchemaName + liJoinCount.ToString()) + " ON (";
                                    sDER_JOIN = sDER_JOIN + Box(oRelation.PrimaryEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PrimaryAttributeSchemaName);
                                    sDER_JOIN = sDER_JOIN + " = ";
                                    sDER_JOIN = sDER_JOIN + docVersionView + "." + Box(oRelation.RelatedAttributeSchemaName);
                                    if (oRelation.HasPrimaryToRelatedCondition)
                                    {
                                        if (oRelation.PICEntitySchemaName == oEntity.SchemaName)
                                        {
                                            sDER_JOIN = sDER_JOIN + " AND " + Box(oRelation.PICEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PICAttributeSchemaName);
                                        }
                                        else
                                        {
                                            sDER_JOIN = sDER_JOIN + " AND " + docVersionView + "." + Box(oRelation.PICAttributeSchemaName);
                                        }
                                        sDER_JOIN = sDER_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                    }
                                    sDER_JOIN = sDER_JOIN + "))";
                                }
                                else
                                {
                                    oEntity = poDB.Schema.Entities.Item(oPrimaryNameField.EntityID.ToString());
                                    sVE_SELECT = sVE_SELECT + Box(oEntity.SchemaName + liJoinCount.ToString()) + "." + Box(oPrimaryNameField.SchemaName) + " AS " + Box(oField.SchemaName + "Name") + ",";
                                    sDER_SUPPORT_SELECT = sDER_SUPPORT_SELECT + "(";
                                    sDER_JOIN = sDER_JOIN + " LEFT JOIN " + Box(oEntity.SchemaName) + " AS " + Box(oEntity.SchemaName + liJoinCount.ToString()) + " ON (";
                                    if (oEntity.EntityTypeCode == 6)
                                    {
                                        sDER_JOIN = sDER_JOIN + Box(oEntity.SchemaName + liJoinCount.ToString()) + ".DocumentID";
                                    }
                                    else
                                        if (oEntity.EntityTypeCode == 2 || oEntity.EntityTypeCode == -2)
                                    {
                                        sDER_JOIN = sDER_JOIN + Box(oEntity.SchemaName + liJoinCount.ToString()) + ".DocumentID";
                                    }
                                    sDER_JOIN = sDER_JOIN + " = ";
                                    sDER_JOIN = sDER_JOIN + docVersionView + "." + Box(oRelation.RelatedAttributeSchemaName);
                                    if (oRelation.HasPrimaryToRelatedCondition)
                                    {
                                        if (oRelation.PICEntitySchemaName == oEntity.SchemaName)
                                        {
                                            sDER_JOIN = sDER_JOIN + " AND " + Box(oRelation.PICEntitySchemaName + liJoinCount.ToString()) + "." + Box(oRelation.PICAttributeSchemaName);
                                        }
                                        else
                                        {
                                            sDER_JOIN = sDER_JOIN + " AND " + docVersionView + "." + Box(oRelation.PICAttributeSchemaName);
                                        }
                                        sDER_JOIN = sDER_JOIN + moddmsHelper.ConditionOperatorToString(oRelation.PIConditionOp) + oRelation.PIConditionValue;
                                    }
                                    sDER_JOIN = sDER_JOIN + "))";
                                }
                            }
                            else
                            {
                                // For non-csAll sets the outer list reads a Name column from
                                // vtblDocument while the inner list supplies NULL, keeping one
                                // column layout.
                                sVE_SELECT = sVE_SELECT + docVersionView + "." + Box(oField.SchemaName + "Name") + ",";
                                sDER_SELECT = sDER_SELECT + "NULL AS " + Box(oField.SchemaName + "Name") + ",";
                            }
                        }
                    }
                }
            }
            // The _OB token is again replaced before its shorter prefix token. The select lists go
            // in last, and no view-name placeholders are substituted here.
            sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN_OB", sDER_SUPPORT_SELECT);
            sSQL = sSQL.Replace("%SUPPLEMENTARY_JOIN", sDER_JOIN);
            sSQL = sSQL.Replace("%DERIVED_TABLE_JOIN", sDERIVED_TABLE_JOIN);
            sSQL = sSQL.Replace("%ENTITY_ATTRIBUTES", sDER_SELECT);
            sSQL = sSQL.Replace("%VIEW_ENTITY_ATTRIBUTES", sVE_SELECT);

            return sSQL;
        }
    }
}
