/*
 * Turns schema metadata into SELECT text by filling named placeholders in fixed templates with
 * strings built up by concatenation. GetCustomView walks a query's root entity and then its joins
 * depth-first through GetCustomViewByJoin. Both hand every entity to GetCustomViewByEntity, which
 * appends to the same six ref strings: selected columns, derived-table joins, display-name joins,
 * and the runs of opening brackets that pair with each join. GetDataListView and GetDocTypeView
 * build the same kind of pieces for a whole entity at once, adding a "Name" column per lookup or
 * enumerator. Each appended join adds one "(" to its matching _OB string and closes it with its
 * own trailing ")", so the two strings must always grow together.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using Sdk = Renrato.Sdk.Base;
using Newtonsoft.Json;
using dmsHelper;
namespace renvevex
{
	internal partial class CDBMSSQL : IDBAdaptor
	{
		/// <summary>
		/// Builds the statement for a custom query. The root entity's columns go in with an empty
		/// join id, so their aliases are the bare entity names. Each top-level join then adds its
		/// columns under aliases suffixed with its JoinID. All fragments are shared ref strings, so
		/// the order entity-then-joins is the order they appear in the SQL.
		/// </summary>
		private string GetCustomView(IDB poDB, CQuery poQuery)
		{
			CEntity loEntity = null;
			string lsSQL = null;
			string ls_DERIVED_VIEW_NAME = String.Empty;
			string ls_VIEW_ENTITY_ATTRIBUTES = string.Empty;
			string ls_DERIVED_TABLE_JOIN_OB = string.Empty;
			string ls_DERIVED_TABLE_JOIN = string.Empty;
			string ls_ENTITY_ATTRIBUTES = string.Empty;
			string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
			string ls_SUPPLEMENTARY_JOIN = string.Empty;
			loEntity = poDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
			string lsEntitySchemaName = loEntity.SchemaName;
			// A negative type code marks a virtual entity. Its name is mapped through
			// GetVirtualEntitySchemaName before it is used to name the derived view.
			if (loEntity.EntityTypeCode < 0)
			{
				lsEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName(lsEntitySchemaName);
			}
			lsSQL = VIEW_CUSTOM_SQL_TEMPLATE;
			ls_DERIVED_VIEW_NAME = "v_" + lsEntitySchemaName;
			GetCustomViewByEntity(poDB, poQuery.Columns, "", loEntity, ls_DERIVED_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
			foreach (CJoinExpression expression in poQuery.Joins)
			{
				GetCustomViewByJoin(poDB, expression, loEntity, ls_DERIVED_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
			}
			// Each appended column starts with a comma, so the first character is dropped. The
			// empty check keeps Substring(1) from throwing when no columns were selected anywhere
			// in the query.
			ls_VIEW_ENTITY_ATTRIBUTES = (string.IsNullOrEmpty(ls_VIEW_ENTITY_ATTRIBUTES) ? ls_VIEW_ENTITY_ATTRIBUTES : ls_VIEW_ENTITY_ATTRIBUTES.Substring(1));
			ls_ENTITY_ATTRIBUTES = (string.IsNullOrEmpty(ls_ENTITY_ATTRIBUTES) ? ls_ENTITY_ATTRIBUTES : ls_ENTITY_ATTRIBUTES.Substring(1));
			// Each placeholder ending in _OB must be replaced before the shorter placeholder it
			// starts with. Replacing "%SUPPLEMENTARY_JOIN" first would also match inside
			// "%SUPPLEMENTARY_JOIN_OB" and leave a stray "_OB" behind the join text.
			lsSQL = lsSQL.Replace("%DERIVED_VIEW_NAME", ls_DERIVED_VIEW_NAME);
			lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
			lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
			lsSQL = lsSQL.Replace("%DERIVED_TABLE_JOIN_OB", ls_DERIVED_TABLE_JOIN_OB);
			lsSQL = lsSQL.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
			lsSQL = lsSQL.Replace("%ENTITY_ATTRIBUTES", ls_ENTITY_ATTRIBUTES);
			return lsSQL;
		}
		/// <summary>
		/// Resolves the entity on the far side of a join relative to its parent. If the parent's
		/// Name equals the join's primary entity name (case-sensitive), the related entity is used;
		/// otherwise the primary one is. Nested joins are processed before this join's own columns,
		/// so their fragments land earlier in the shared strings.
		/// </summary>
		private void GetCustomViewByJoin(IDB poDB, CJoinExpression loJoin, CEntity loParentEntity, string ls_DERIVED_VIEW_NAME, ref string ls_VIEW_ENTITY_ATTRIBUTES, ref string ls_DERIVED_TABLE_JOIN_OB, ref string ls_DERIVED_TABLE_JOIN, ref string ls_ENTITY_ATTRIBUTES, ref string ls_SUPPLEMENTARY_JOIN_OB, ref string ls_SUPPLEMENTARY_JOIN)
		{
			CEntity loEntity = null;
			if (String.Compare(loParentEntity.Name, loJoin.PrimaryEntityName) == 0)
			{
				loEntity = poDB.Schema.Entities.GetEntityByName(loJoin.RelatedEntityName);
			}
			else
			{
				loEntity = poDB.Schema.Entities.GetEntityByName(loJoin.PrimaryEntityName);
			}
			foreach (CJoinExpression loSubJoin in loJoin.Joins)
			{
				GetCustomViewByJoin(poDB, loSubJoin, loEntity, ls_DERIVED_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
			}
			GetCustomViewByEntity(poDB, loJoin.Columns, loJoin.JoinID, loEntity, ls_DERIVED_VIEW_NAME, ref ls_VIEW_ENTITY_ATTRIBUTES, ref ls_DERIVED_TABLE_JOIN_OB, ref ls_DERIVED_TABLE_JOIN, ref ls_ENTITY_ATTRIBUTES, ref ls_SUPPLEMENTARY_JOIN_OB, ref ls_SUPPLEMENTARY_JOIN);
		}

		/// <summary>
		/// Appends one entity's selected columns, plus any joins they need, to the shared
		/// fragments. lsJoinID is appended to every table alias and to the derived view's OID
		/// column. For example, the root (empty id) uses alias tblX and column OID, while a join
		/// with id J2 uses tblXJ2 and J2OID. This keeps repeated tables apart.
		/// </summary>
		private void GetCustomViewByEntity(IDB poDB, CViewColumns loColums, string lsJoinID,CEntity loEntity, string ls_DERIVED_VIEW_NAME, ref string ls_VIEW_ENTITY_ATTRIBUTES, ref string ls_DERIVED_TABLE_JOIN_OB, ref string ls_DERIVED_TABLE_JOIN, ref string ls_ENTITY_ATTRIBUTES, ref string ls_SUPPLEMENTARY_JOIN_OB, ref string ls_SUPPLEMENTARY_JOIN)
		{
			CEntity lookupEntity = null;
			IField loChildAttribute = null;
			IRelationalView loRelation = null;
			IField loOriginalAttribute = null;
			string joinTable = String.Empty;
			DBFieldTypeEnum colDataType;
			// With no columns nothing is appended, not even the derived-table join, so a join that
			// selects nothing contributes no SQL of its own.
			if (loColums.Count == 0)
			{
				return;
			}
			CFieldList original_attributes = loEntity.Attributes;
			// Keyed by each column's owning entity name, with a field id as the value. The loop at
			// the end turns these entries into the INNER JOINs that bring the owning tables into
			// the statement.
			CKeyValueList reference_info = new CKeyValueList();
			foreach (CColumn loColumn in loColums)
			{
				IField loCurAttribute = original_attributes.GetAttributeBySchemaName(loColumn.ColumnName);
				if (loCurAttribute.IsInherited)
				{
					reference_info.SetValue(loCurAttribute.EntityName, loCurAttribute.FieldID.ToString());
				}
				else
				{
					reference_info.SetValue(loCurAttribute.EntityName, loCurAttribute.FieldID.ToString());
				}
				// A virtual column shows a readable form of another attribute (AttributeOf). The
				// underlying attribute's type decides which extra join supplies the display value.
				if (loCurAttribute.IsVirtual)
				{
					loOriginalAttribute = original_attributes.Item(loCurAttribute.AttributeOf.ToString());
					// The underlying raw column is added under its own schema name only when the
					// query does not already select it, which avoids a duplicate output name.
					if (loColums.Exist(loOriginalAttribute.SchemaName))
					{
						string lsOriginalColumnId = loColums.Item(loOriginalAttribute.SchemaName).ColumnID;
					}
					else
					{
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + " AS " + Box(loOriginalAttribute.SchemaName);
						string lsAttributeName = loOriginalAttribute.SchemaName;
					}
					colDataType = loOriginalAttribute.FieldType;
					if (colDataType == DBFieldTypeEnum.ftLookup)
					{
						// Aliases are built from the column id, so two lookup columns on the same
						// table still get distinct joins. For example, ids C1 and C2 give C1lkup
						// and C2lkup.
						joinTable = Box(loColumn.ColumnID + "lkup");
						CFieldLookup loLookupFieldInfo = (CFieldLookup)loOriginalAttribute;
						// A referenced type code of zero or less means no table is joined. The
						// virtual column is then read straight from the entity's own column under
						// the column id.
						if (loLookupFieldInfo.ReferencedEntityTypeCode <= 0)
						{
							ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(loCurAttribute.EntityName + lsJoinID) + "." + Box(loCurAttribute.SchemaName) + " AS " + Box(loColumn.ColumnID);
						}
						else
						{
							lookupEntity = poDB.Schema.Entities.GetEntityByTypeCode(loLookupFieldInfo.ReferencedEntityTypeCode);
							loChildAttribute = lookupEntity.Attributes.PrimaryNameKey;
							// The relation links the lookup entity's primary key to this lookup
							// field. It supplies the attribute names and the optional extra
							// condition used in the ON clause.
							loRelation = loEntity.Relationship.GetRelationByAttribute(lookupEntity.Name, lookupEntity.Attributes.PrimaryKey.FieldName, loEntity.Name, loLookupFieldInfo.FieldName, "");
							// When the primary name attribute is defined on the lookup entity
							// itself, that table is joined directly. Its relation primary
							// attribute is matched to the related attribute on this entity's
							// alias.
							if (loChildAttribute.EntityID == lookupEntity.OID)
							{
								ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + "." + Box(loChildAttribute.SchemaName) + " AS " + Box(loColumn.ColumnID);
								ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(lookupEntity.SchemaName) + " AS " + joinTable + " ON (";
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + joinTable + "." + Box(loRelation.PrimaryAttributeSchemaName);
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loRelation.RelatedEntitySchemaName + lsJoinID) + "." + Box(loRelation.RelatedAttributeSchemaName);
								// An optional extra condition compares the PIC attribute with
								// PIConditionValue, using the operator text from
								// ConditionOperatorToString. The attribute is taken from the
								// lookup alias when it belongs to the lookup entity, and from this
								// entity's alias otherwise. The value is appended as it stands.
								if (loRelation.HasPrimaryToRelatedCondition)
								{
									if (loRelation.PICEntitySchemaName == lookupEntity.SchemaName)
									{
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + joinTable + "." + Box(loRelation.PICAttributeSchemaName);
									}
									else
									{
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loRelation.RelatedEntitySchemaName + lsJoinID) + "." + Box(loRelation.PICAttributeSchemaName);
									}
									ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
								}
								// The first bracket closes the ON clause; the second closes the
								// "(" added to _OB above, keeping both strings balanced.
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
							}
							else
							{
								// Otherwise the name attribute lives on another entity, found by
								// the attribute's EntityID, and that entity's table is joined in
								// place of the lookup entity.
								long piEntityTypeCode = lookupEntity.OID;
								lookupEntity = poDB.Schema.Entities.Item(loChildAttribute.EntityID.ToString());
								ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + "." + Box(loChildAttribute.SchemaName) + " AS " + Box(loColumn.ColumnID);
								ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(lookupEntity.SchemaName) + " AS " + joinTable + " ON (";
								// The left side of the ON clause is the joined table's DocumentID
								// column when its type code is 6, 2 or -2.
								if (lookupEntity.EntityTypeCode == 6)
								{
									ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + joinTable + ".DocumentID";
								}
								else if (lookupEntity.EntityTypeCode == 2 || lookupEntity.EntityTypeCode == -2)
								{
									ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + joinTable + ".DocumentID";
								}
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " = ";
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loRelation.RelatedEntitySchemaName + lsJoinID) + "." + Box(loRelation.RelatedAttributeSchemaName);
								if (loRelation.HasPrimaryToRelatedCondition)
								{
									if (loRelation.PICEntitySchemaName == lookupEntity.SchemaName)
									{
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + joinTable + "." + Box(loRelation.PICAttributeSchemaName);
									}
									else
									{
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loRelation.RelatedEntitySchemaName + lsJoinID) + "." + Box(loRelation.PICAttributeSchemaName);
									}
									ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loRelation.PIConditionOp) + loRelation.PIConditionValue;
								}
								ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + "))";
							}
						}
					}
					else if (colDataType == DBFieldTypeEnum.ftEnumerator)
					{
						joinTable = Box(loColumn.ColumnID + "enum");
						CFieldEnumerator loEnumeratorFieldInfo = (CFieldEnumerator)loOriginalAttribute;
						// Enumerator labels come from tblStringData, matched on the enum type name
						// rendered by DBStringW and on the raw stored value. Datalabel is selected
						// under the column id.
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblStringData AS " + joinTable + " ON (" + joinTable + ".EnumTypeName = " + DBStringW(loEnumeratorFieldInfo.EnumTypeName, false, 255) + " AND " + joinTable + ".DataValue = " + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + "))";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + ".Datalabel AS " + Box(loColumn.ColumnID);
						ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
					}
					else if (colDataType == DBFieldTypeEnum.ftCreator)
					{
						// Creator and editor columns hold an audit id, so tblUserAudit is joined
						// on AuditID and its UserFullName is shown under the column id.
						joinTable = Box(loColumn.ColumnID + "lkup");
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + joinTable + " ON (" + joinTable + ".AuditID = " + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + "))";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + ".UserFullName AS " + Box(loColumn.ColumnID);
						ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
					}
					else if (colDataType == DBFieldTypeEnum.ftEditor)
					{
						joinTable = Box(loColumn.ColumnID + "lkup");
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS " + joinTable + " ON (" + joinTable + ".AuditID = " + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + "))";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + ".UserFullName AS " + Box(loColumn.ColumnID);
						ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
					}
					else if (colDataType == DBFieldTypeEnum.ftOwner)
					{
						joinTable = Box(loColumn.ColumnID + "lkup");
						// Owner columns point at a group when the mask is lmOwningGroup and at a
						// user otherwise. This chooses between tblGroups.GroupName and
						// tblUsers.UserFullName as the displayed value.
						if (((CFieldOwner)loOriginalAttribute).OwnerTypeMask == OwnerTypeMaskEnum.lmOwningGroup)
						{
							ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblGroups AS " + joinTable + " ON (" + joinTable + ".GroupID = " + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + "))";
							ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + ".GroupName AS " + Box(loColumn.ColumnID);
						}
						else
						{
							ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUsers AS " + joinTable + " ON (" + joinTable + ".UserID = " + Box(loOriginalAttribute.EntityName + lsJoinID) + "." + Box(loOriginalAttribute.SchemaName) + "))";
							ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + joinTable + ".UserFullName AS " + Box(loColumn.ColumnID);
						}
						ls_SUPPLEMENTARY_JOIN_OB = ls_SUPPLEMENTARY_JOIN_OB + "(";
					}
				}
				else
				{
					// A plain column is selected from its owning entity's alias and renamed to the
					// column id, so output names follow the query rather than the schema.
					ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(loCurAttribute.EntityName + lsJoinID) + "." + Box(loCurAttribute.SchemaName) + " AS " + Box(loColumn.ColumnID);
				}
			}
			// One INNER JOIN is emitted per collected entry. Each ties a table to the derived view
			// through the view's lsJoinID + "OID" column, for example v_tblX.J2OID for a join with
			// id J2.
			int recordCount = reference_info.Count;
			for (int index = 0; index < recordCount; index++)
			{
				// The stored value is a field id; it locates an attribute whose EntityName picks
				// the table to join and its alias.
				loChildAttribute = original_attributes.Item(reference_info.Item(index));
				joinTable = Box(loChildAttribute.EntityName + lsJoinID);
				// tblDocVersions and tblDocument are keyed by DocumentID, and their names are
				// matched case-insensitively. tblDocVersions is not taken here when it is the
				// entity being processed; that case falls to the general join below.
				if (String.Compare(loChildAttribute.EntityName, "tblDocVersions", true) == 0 && loEntity.SchemaName != "tblDocVersions")
				{
					ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocVersions AS " + joinTable + " ON (" + joinTable + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
				}
				else if (String.Compare(loChildAttribute.EntityName, "tblDocument", true) == 0)
				{
					ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN tblDocument AS " + joinTable + " ON (" + joinTable + ".DocumentID = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
				}
				else
				{
					// The general case joins the current entity's own table on its primary key,
					// aliased with the join id.
					ls_DERIVED_TABLE_JOIN = ls_DERIVED_TABLE_JOIN + " INNER JOIN " + loEntity.SchemaName + " AS " + Box(loEntity.SchemaName + lsJoinID) + " ON (" + Box(loEntity.SchemaName + lsJoinID) + "." + Box(loEntity.Attributes.PrimaryKey.SchemaName) + " = " + ls_DERIVED_VIEW_NAME + "." + lsJoinID + "OID))";
				}
				ls_DERIVED_TABLE_JOIN_OB = ls_DERIVED_TABLE_JOIN_OB + "(";
			}
		}
		/// <summary>
		/// Builds the list statement for one entity. It includes the entity's own attributes (not
		/// inherited, not virtual) and a Name column beside each enumerator and each lookup that is
		/// not lmCustomEntity. Secured actual entities also get four user and group name columns.
		/// Outside csAll the Name columns are still present but NULL, so every column set exposes
		/// the same names while only csAll pays for the joins.
		/// </summary>
		private string GetDataListView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
		{
			string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
			string ls_ENTITY_ATTRIBUTES = string.Empty;
			string ls_DERIVED_VIEW_NAME = string.Empty;
			string ls_DERIVED_TABLE_JOIN = string.Empty;
			string ls_SUPPLEMENTARY_JOIN = string.Empty;
			CEntity loSuppEntity = null;
			IField loSuppAttribute = null;
			IRelationalView loSuppRelation = null;
			int liDtLkupCnt = 0;
			string lsEntitySchemaName = string.Empty;
			if (poEntity.EntityTypeCode < 0)
			{
				lsEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName( poEntity.SchemaName);
			}
			else
			{
				lsEntitySchemaName = poEntity.SchemaName;
			}
			// The cache key joins the type code, attribute count and the column set's int value.
			// For example, type code 1042 with 17 attributes and column set value 1 gives
			// "1042-17-1". A change in attribute count yields a new key. A null or empty cached
			// value is treated as a miss and the statement is rebuilt.
			string lsSQL = moPHCache.GetValue(poEntity.EntityTypeCode.ToString() + "-" + poEntity.Attributes.Count.ToString() + "-" + ((int)peColumnset).ToString(), null);
			if (String.IsNullOrEmpty(lsSQL))
			{
				lsSQL = VIEW_DATALIST_SQL_TEMPLATE;
				// liDtLkupCnt numbers every enumerator and lookup join in turn, so aliases such as
				// tblStringData1 and tblStringData2 stay unique. Enumerators and lookups share the
				// counter, so the numbers for any one table need not be contiguous.
				liDtLkupCnt = 0;
				ls_DERIVED_VIEW_NAME = Box("v_" + lsEntitySchemaName);
				string lsEntityAlias = Box(lsEntitySchemaName);
				// The entity table is tied to the derived view by its primary key equal to the
				// view's OID. This join closes only its own ON bracket and has no _OB counterpart.
				ls_DERIVED_TABLE_JOIN = " INNER JOIN " + Box(lsEntitySchemaName) + " ON (" + Box(lsEntitySchemaName) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) + "=" + ls_DERIVED_VIEW_NAME + ".OID)";
				foreach (IField attribute in poEntity.Attributes)
				{
					if (!attribute.IsInherited && !attribute.IsVirtual)
					{
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(lsEntitySchemaName) + "." + Box(attribute.SchemaName) + " AS " + Box(attribute.SchemaName);
						if (attribute.FieldType == DBFieldTypeEnum.ftEnumerator)
						{
							CFieldEnumerator loCurAttribute = (CFieldEnumerator)attribute;
							if (peColumnset == ColumnSetEnum.csAll)
							{
								liDtLkupCnt++;
								ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box("tblStringData" + liDtLkupCnt.ToString()) + ".DataLabel AS " + Box(attribute.SchemaName + "Name");
								ls_SUPPLEMENTARY_JOIN_OB += "(";
								// The enumerator join matches tblStringData on the enum type name
								// and on the stored value read from the entity alias. Its
								// DataLabel becomes the Name column.
								ls_SUPPLEMENTARY_JOIN += " LEFT JOIN tblStringData AS tblStringData" + liDtLkupCnt.ToString() + " ON (tblStringData" + liDtLkupCnt.ToString() + ".EnumTypeName = " + DBStringW(loCurAttribute.EnumTypeName, false, 255) + " AND tblStringData" + liDtLkupCnt.ToString() + ".DataValue = " + lsEntityAlias + "." + Box(loCurAttribute.SchemaName) + "))";
							}
							else
							{
								ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS " + Box(attribute.SchemaName + "Name");
							}
						}
						else if (attribute.FieldType == DBFieldTypeEnum.ftLookup)
						{
							CFieldLookup loCurAttribute = (CFieldLookup)attribute;
							// lmCustomEntity lookups get neither a join nor a Name column; only
							// their raw value is selected above.
							if (loCurAttribute.LookupTypeMask != LookupTypeMaskEnum.lmCustomEntity)
							{
								if (peColumnset == ColumnSetEnum.csAll)
								{
									liDtLkupCnt++;
									loSuppEntity = poDB.Schema.Entities.GetEntityByTypeCode(loCurAttribute.ReferencedEntityTypeCode);
									loSuppAttribute = loSuppEntity.Attributes.PrimaryNameKey;
									// The relation between the lookup entity's primary key and
									// this field supplies the ON clause attributes and any extra
									// condition.
									loSuppRelation = poEntity.Relationship.GetRelationByAttribute(loSuppEntity.Name, loSuppEntity.Attributes.PrimaryKey.FieldName, poEntity.Name, loCurAttribute.FieldName, "");
									if (loSuppAttribute.EntityID == loSuppEntity.OID)
									{
										ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppAttribute.SchemaName) + " AS " + Box(attribute.SchemaName + "Name");
										ls_SUPPLEMENTARY_JOIN_OB += "(";
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(loSuppEntity.SchemaName) + " AS " + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + " ON (";
										// The left side uses the relation's primary entity schema
										// name plus the counter. This matches the alias declared
										// just above only when that name equals the lookup
										// entity's schema name.
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppRelation.PrimaryEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PrimaryAttributeSchemaName);
										ls_SUPPLEMENTARY_JOIN += " = ";
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + lsEntityAlias + "." + Box(loSuppRelation.RelatedAttributeSchemaName);
										// The optional condition names the PIC attribute on the
										// numbered lookup alias when it belongs to the lookup
										// entity, and on the entity alias otherwise.
										if (loSuppRelation.HasPrimaryToRelatedCondition)
										{
											if (loSuppRelation.PICEntitySchemaName == loSuppEntity.SchemaName)
											{
												ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PICAttributeSchemaName);
											}
											else
											{
												ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + lsEntityAlias + "." + Box(loSuppRelation.PICAttributeSchemaName);
											}
											ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loSuppRelation.PIConditionOp) + loSuppRelation.PIConditionValue;
										}
										ls_SUPPLEMENTARY_JOIN += "))";
									}
									else
									{
										// Here the name attribute belongs to another entity, found
										// through its EntityID. That entity's table is joined
										// instead, and its DocumentID is matched when its type
										// code is 6, 2 or -2.
										long llSuppEntityTypeCode = loSuppEntity.OID;
										loSuppEntity = poDB.Schema.Entities.Item(loSuppAttribute.EntityID.ToString());
										ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + "," + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppAttribute.SchemaName) + " AS " + Box(attribute.SchemaName + "Name");
										ls_SUPPLEMENTARY_JOIN_OB += "(";
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(loSuppEntity.SchemaName) + " AS " + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + " ON (";
										if (loSuppEntity.EntityTypeCode == 6)
										{
											ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + ".DocumentID";
										}
										else if (loSuppEntity.EntityTypeCode == 2 || loSuppEntity.EntityTypeCode == -2)
										{
											ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + ".DocumentID";
										}
										ls_SUPPLEMENTARY_JOIN += " = ";
										ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + lsEntityAlias + "." + Box(loSuppRelation.RelatedAttributeSchemaName);
										if (loSuppRelation.HasPrimaryToRelatedCondition)
										{
											if (loSuppRelation.PICEntitySchemaName == loSuppEntity.SchemaName)
											{
												ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PICAttributeSchemaName);
											}
											else
											{
												ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + lsEntityAlias + "." + Box(loSuppRelation.PICAttributeSchemaName);
											}
											ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loSuppRelation.PIConditionOp) + loSuppRelation.PIConditionValue;
										}
										ls_SUPPLEMENTARY_JOIN += "))";
									}
								}
								else
								{
									ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS " + Box(attribute.SchemaName + "Name");
								}
							}
						}
					}
				}
				// Secured actual entities also get creator, owner, owning group and modifier
				// names. The four joins use fixed aliases and each closes with a single bracket,
				// so four "(" are added to _OB at once.
				if (poEntity.IsSecured && poEntity.EntityType == EntityTypeEnum.etActual)
				{
					if (peColumnset == ColumnSetEnum.csAll)
					{
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",Creator.UserFullName AS CreatorIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",Owner.UserFullName AS OwnerIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",OwningGroup.GroupName AS OwningGroupIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",ModifiedBy.UserFullName AS ModifiedByUserIDName";
						ls_SUPPLEMENTARY_JOIN_OB += "((((";
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS Creator ON Creator.AuditID = " + lsEntityAlias + ".CreatorID) ";
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUsers AS Owner ON Owner.UserID = " + lsEntityAlias + ".OwnerID) ";
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = " + lsEntityAlias + ".ModifiedByUserID) ";
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = " + lsEntityAlias + ".OwningGroupID) ";
					}
					else
					{
						// Outside csAll the same four names are returned as NULL so the column
						// list keeps its shape.
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS CreatorIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS OwnerIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS OwningGroupIDName";
						ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES + ",NULL AS ModifiedByUserIDName";
					}
				}
				// Drops the leading comma. This needs at least one appended column, since
				// Substring(1) throws on an empty string.
				ls_ENTITY_ATTRIBUTES = ls_ENTITY_ATTRIBUTES.Substring(1);
				// The _OB placeholder is replaced before the shorter placeholder it starts with,
				// for the same reason as in GetCustomView.
				lsSQL = lsSQL.Replace("%DERIVED_VIEW_NAME", ls_DERIVED_VIEW_NAME);
				lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
				lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
				lsSQL = lsSQL.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
				lsSQL = lsSQL.Replace("%ENTITY_ATTRIBUTES", ls_ENTITY_ATTRIBUTES);
				// The finished text is stored under the same key used for the lookup above, so the
				// next call with the same type code, attribute count and column set skips the
				// build.
				moPHCache.SetValue(poEntity.EntityTypeCode.ToString() + "-" + poEntity.Attributes.Count.ToString() + "-" + ((int)peColumnset).ToString(), lsSQL);
			}
			return lsSQL;
		}
		/// <summary>
		/// Builds the statement for a document-type entity. The template depends on the column set;
		/// any value other than csAll or csCompact leaves lsSQL empty, so an empty string is
		/// returned. Only lookups get a Name column here; enumerators are selected as raw values,
		/// and the result is not cached.
		/// </summary>
		private string GetDocTypeView(IDB poDB, CEntity poEntity, ColumnSetEnum peColumnset)
		{
			string ls_SUPPLEMENTARY_JOIN_OB = string.Empty;
			string ls_DERIVED_TABLE_JOIN = string.Empty;
			string ls_SUPPLEMENTARY_JOIN = string.Empty;
			CEntity loSuppEntity = null;
			IField loSuppAttribute = null;
			IRelationalView loSuppRelation = null;
			CFieldLookup loCurAttribute = null;
			string lsEntitySchemaName = String.Empty;
			string lsSQL = string.Empty;
			if (peColumnset == ColumnSetEnum.csAll)
			{
				lsSQL = VIEW_DOCTYPE_ALL_TEMPLATE;
			}
			else if (peColumnset == ColumnSetEnum.csCompact)
			{
				lsSQL = VIEW_DOCTYPE_COMPACT_TEMPLATE;
			}
			int liDtLkupCnt = 0;
			string ls_DERIVED_VIEW_NAME = Box("v_tblDocument");
			// Entities whose base type code is 2 use their own table and rows with DocumentID > 0.
			// All others use the virtual schema name and rows with DocumentID < 0, so the sign of
			// the id decides which rows each kind joins.
			if (moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode) == 2)
			{
				lsEntitySchemaName = poEntity.SchemaName;
				ls_DERIVED_TABLE_JOIN = " INNER JOIN " + Box(lsEntitySchemaName) + " ON (" + Box(lsEntitySchemaName) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) + "= " + "tblDocument.DocumentID AND tblDocument.DocumentID > 0)";
			}
			else
			{
				lsEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName);
				ls_DERIVED_TABLE_JOIN = " INNER JOIN " + Box(lsEntitySchemaName) + " ON (" + Box(lsEntitySchemaName) + "." + Box(poEntity.Attributes.PrimaryKey.SchemaName) + "= " + "tblDocument.DocumentID AND tblDocument.DocumentID < 0)";
			}
			string ls_SELECTED_ATTRIBUTES = string.Empty;
			foreach (IField loCurField in poEntity.Attributes)
			{
				if (loCurField.IsInherited || loCurField.IsVirtual)
				{
					continue;
				}
				// Each entry ends with a comma rather than starting with one, and no trim follows.
				// The text placed at %ENTITY_ATTRIBUTES therefore always ends in a comma once any
				// attribute is added.
				ls_SELECTED_ATTRIBUTES = ls_SELECTED_ATTRIBUTES + Box(lsEntitySchemaName) + "." + Box(loCurField.SchemaName) + " AS " + Box(loCurField.SchemaName) + ",";
				if (loCurField.FieldType != DBFieldTypeEnum.ftLookup)
				{
					continue;
				}
				loCurAttribute = (CFieldLookup)loCurField;
				if (loCurAttribute.LookupTypeMask == LookupTypeMaskEnum.lmCustomEntity)
				{
					continue;
				}
				// Outside csAll a NULL column keeps the Name column present without adding a join
				// or bumping the alias counter.
				if (peColumnset != ColumnSetEnum.csAll)
				{
					ls_SELECTED_ATTRIBUTES = ls_SELECTED_ATTRIBUTES + "NULL AS " + Box(loCurField.SchemaName + "Name") + ",";
					continue;
				}
				liDtLkupCnt++;
				loSuppEntity = poDB.Schema.Entities.GetEntityByTypeCode(loCurAttribute.ReferencedEntityTypeCode);
				loSuppAttribute = loSuppEntity.Attributes.PrimaryNameKey;
				loSuppRelation = poEntity.Relationship.GetRelationByAttribute(loSuppEntity.Name, loSuppEntity.Attributes.PrimaryKey.FieldName, poEntity.Name, loCurAttribute.FieldName, "");
				// When the lookup entity owns its name attribute, its own table is joined under
				// the numbered alias. Otherwise the entity found by that attribute's EntityID is
				// joined instead.
				if (loSuppAttribute.EntityID == loSuppEntity.OID)
				{
					ls_SELECTED_ATTRIBUTES = ls_SELECTED_ATTRIBUTES + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppAttribute.SchemaName) + " AS " + Box(loCurField.SchemaName + "Name") + ",";
					ls_SUPPLEMENTARY_JOIN_OB += "(";
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(loSuppEntity.SchemaName) + " AS " + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + " ON (";
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppRelation.PrimaryEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PrimaryAttributeSchemaName);
					ls_SUPPLEMENTARY_JOIN += " = ";
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppRelation.RelatedEntitySchemaName) + "." + Box(loSuppRelation.RelatedAttributeSchemaName);
					// The optional condition uses the numbered alias when the PIC entity is the
					// lookup entity, and the PIC entity's plain schema name otherwise.
					if (loSuppRelation.HasPrimaryToRelatedCondition)
					{
						if (loSuppRelation.PICEntitySchemaName == loSuppEntity.SchemaName)
						{
							ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PICAttributeSchemaName);
						}
						else
						{
							ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName) + "." + Box(loSuppRelation.PICAttributeSchemaName);
						}
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loSuppRelation.PIConditionOp) + loSuppRelation.PIConditionValue;
					}
					ls_SUPPLEMENTARY_JOIN += "))";
					continue;
				}
				// The name attribute belongs to another entity, which is looked up by EntityID and
				// joined in place of the lookup entity. DocumentID is matched for type codes 6, 2
				// and -2.
				long llSuppEntityTypeCode = loSuppEntity.OID;
				loSuppEntity = poDB.Schema.Entities.Item(loSuppAttribute.EntityID.ToString());
				ls_SELECTED_ATTRIBUTES = ls_SELECTED_ATTRIBUTES + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppAttribute.SchemaName) + " AS " + Box(loCurField.SchemaName + "Name") + ",";
				ls_SUPPLEMENTARY_JOIN_OB += "(";
				ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " LEFT JOIN " + Box(loSuppEntity.SchemaName) + " AS " + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + " ON (";
				if (loSuppEntity.EntityTypeCode == 6)
				{
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + ".DocumentID";
				}
				else if (loSuppEntity.EntityTypeCode == 2 || loSuppEntity.EntityTypeCode == -2)
				{
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppEntity.SchemaName + liDtLkupCnt.ToString()) + ".DocumentID";
				}
				ls_SUPPLEMENTARY_JOIN += " = ";
				ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + Box(loSuppRelation.RelatedEntitySchemaName) + "." + Box(loSuppRelation.RelatedAttributeSchemaName);
				if (loSuppRelation.HasPrimaryToRelatedCondition)
				{
					if (loSuppRelation.PICEntitySchemaName == loSuppEntity.SchemaName)
					{
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName + liDtLkupCnt.ToString()) + "." + Box(loSuppRelation.PICAttributeSchemaName);
					}
					else
					{
						ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + " AND " + Box(loSuppRelation.PICEntitySchemaName) + "." + Box(loSuppRelation.PICAttributeSchemaName);
					}
					ls_SUPPLEMENTARY_JOIN = ls_SUPPLEMENTARY_JOIN + moddmsHelper.ConditionOperatorToString(loSuppRelation.PIConditionOp) + loSuppRelation.PIConditionValue;
				}
				ls_SUPPLEMENTARY_JOIN += "))";
			}
			// The _OB placeholder is replaced before the shorter placeholder it starts with, so
			// its text is not split by the plain join replacement.
			lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN_OB", ls_SUPPLEMENTARY_JOIN_OB);
			lsSQL = lsSQL.Replace("%SUPPLEMENTARY_JOIN", ls_SUPPLEMENTARY_JOIN);
			lsSQL = lsSQL.Replace("%DERIVED_TABLE_JOIN", ls_DERIVED_TABLE_JOIN);
			lsSQL = lsSQL.Replace("%ENTITY_ATTRIBUTES", ls_SELECTED_ATTRIBUTES);
			return lsSQL;
		}
	}

}
