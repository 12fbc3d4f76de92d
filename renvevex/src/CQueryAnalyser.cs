/*
 * Walks a query's join tree and condition trees as a visitor, with one object serving several
 * passes. Each public method sets a mode field, handles the query's own columns or criteria, then
 * calls Accept on each join; the Visit, VisitEnter and VisitLeave callbacks dispatch on that mode
 * to a private helper. During join passes a current-entity name is tracked: VisitEnter moves it
 * across the join and records the previous name, and VisitLeave looks it up to step back. Fields
 * set by one public method are read by the helpers, so calls must not overlap on one instance.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex 
{
	/// <summary>CQueryAnalyser is used to analyse a custom query.</summary>
	/// <remarks>CQueryAnalyser decides the distinct process being used in view generation and view loading.</remarks>
	internal class CQueryAnalyser : IVisitor 
	{
		private IDB moDB;
		private CEntity moPrimaryEntity;
		private IComposite moCriteria;
		/// <summary>
		/// Entity whose attributes resolve condition field names during a condition-type pass.
		/// </summary>
		private CEntity moEntity;
		/// <summary>
		/// Entity the walk is currently on; each join pass resets it to the primary entity before
		/// every top-level join.
		/// </summary>
		private string msCurrentLinkedEntity = "";
		private CViewColumns moColumns;
		private ActiveMode meActiveMode;
		/// <summary>
		/// Counts joins within one AssignIdsToQuery call to name them J1, J2 and so on; reset at
		/// the start of each call.
		/// </summary>
		private int mlJoinIDCtr = 0;
		/// <summary>
		/// Column ids already used in the current AssignIdsToQuery call, mapped to their position,
		/// so ids stay unique across the main columns and every join.
		/// </summary>
		private CKeyValueList mcolColumnIds;
		/// <summary>
		/// Last position handed out; positions run 1, 2, 3 across all columns of the query in
		/// visiting order.
		/// </summary>
		private int mlListOrder = 0;
		/// <summary>
		/// Maps an entity name to the name that was current before it was entered, so Pop can walk
		/// back out of nested joins.
		/// </summary>
		private CKeyValueList mcolLinkedEntity;

		public CQueryAnalyser()
		{
			meActiveMode = ActiveMode.amNotset;
		}

		public bool GetCustomQueryColumns(CViewColumns poColumns,IDB poDB,CQuery poQuery)
		{
			bool retVal = false;
			moColumns = poColumns;

			poQuery.Prepare(poDB);

			meActiveMode = ActiveMode.amGetCustomQueryColumns;
			retVal = GetColumns(poQuery.Columns);

			foreach(IComposite loNode in poQuery.Joins)
				retVal = loNode.Accept(this);

			meActiveMode = ActiveMode.amNotset;
			moColumns = null;

			return retVal;
		}

		public bool HasMultiTableCriteria(IComposite poCriteria,CEntity poEntity)
		{
			bool retVal = false;

			moPrimaryEntity = poEntity;
			moCriteria = poCriteria;

			meActiveMode = ActiveMode.amAnalyseMultiTableCriteria;
			// The result is negated: AnalyseMultiTableCriteria yields true for a field owned by
			// the primary entity, so a false walk is reported as multi-table criteria.
			retVal = ! poCriteria.Accept(this);

			meActiveMode = ActiveMode.amNotset;

			moPrimaryEntity = null;
			moCriteria = null;

			return retVal;
		}

		public bool CanGenerateDistinctOIDs(IDB loDB,CQuery poQuery)
		{
			bool retVal = false;
			
			// Distinct OIDs are allowed at once when the column set is not custom or Distinct is
			// nonzero; only the remaining case needs the join walk.
			retVal = (poQuery.ColumnSet != ColumnSetEnum.csCustom) || ((int)poQuery.Distinct != 0);

			if(retVal == true)
				return retVal;

			moDB = loDB;
			mcolLinkedEntity = new CKeyValueList();

			meActiveMode = ActiveMode.amCanGenerateDistinctOIDs;
			string msPrimaryEntityName = moDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName).Name;
			
			foreach(IComposite loNode in poQuery.Joins)
			{
				msCurrentLinkedEntity = msPrimaryEntityName;
				// The walk stops at the first join that rules out distinct OIDs.
				retVal = loNode.Accept(this);

				if(retVal == false)
					break;
			}

			meActiveMode = ActiveMode.amNotset;

			return retVal;
		}
		
		public bool HasValidColumns(IDB loDB,CQuery poQuery,ErrorModeEnum meErrorMode)
		{
			bool retVal = false;

			//If 'All' columns are included then we can leave out the 'collection' validation.
			retVal = (poQuery.ColumnSet != ColumnSetEnum.csCustom);

			if(retVal == true)
				return retVal;
		
			moDB = loDB;
			mcolLinkedEntity = new CKeyValueList();
			meActiveMode = ActiveMode.amHasValidColumns;
			string msPrimaryEntityName = moDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName).Name;

			// The primary entity's own columns are checked first; each join is then checked
			// outward from the primary entity, returning at the first failure.
			retVal = ValidateColumns(poQuery.Columns,msPrimaryEntityName);

			if(retVal == false)
				return retVal;

			foreach(IComposite loNode in poQuery.Joins)
			{
				msCurrentLinkedEntity = msPrimaryEntityName;
				retVal = loNode.Accept(this);

				if(retVal == false)
				{
					return retVal;
				}
			}

			meActiveMode = ActiveMode.amNotset;
	
			return retVal;
		}

		public bool SetConditionAttributeType(IDB loDB,CQuery poQuery)
		{
			bool retVal = false;
			moDB = loDB;
			mcolLinkedEntity = new CKeyValueList();
			meActiveMode = ActiveMode.amSetJoinConditionAttributeType;
			CEntity loPrimaryEntity = moDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);

			string msPrimaryEntityName = loPrimaryEntity.Name;

			// Types are set for the main criteria against the primary entity, then for each join's
			// criteria against the entity on its side; the return reflects only the last join if
			// any exist.
			retVal = ConditionAttributeType(poQuery.Criteria, loPrimaryEntity);

			foreach(IComposite loNode in poQuery.Joins)
			{
				msCurrentLinkedEntity = msPrimaryEntityName;
				retVal = loNode.Accept(this);
			}

			meActiveMode = ActiveMode.amNotset;

			return retVal;
		}

		public bool AssignIdsToQuery(IDB loDB,CQuery poQuery)
		{
			bool retVal = false;
			mlListOrder = 0;
			mlJoinIDCtr = 0;
			mcolColumnIds = new CKeyValueList();
			meActiveMode = ActiveMode.amAssignIDs;
		
			retVal = SetColumnID(poQuery.Columns);
			
			foreach(IComposite loNode in poQuery.Joins)
				retVal = loNode.Accept(this);						

			meActiveMode = ActiveMode.amNotset;

			return retVal;
		}

		private bool ValidateColumns(CViewColumns poColumns,string psEntityName)
		{
			// The entity is looked up by name, but its schema name is what gets reported and
			// stamped on each column.
			CEntity loEntity = moDB.Schema.Entities.GetEntityByName(psEntityName);
			CFieldList loFields = loEntity.Attributes;
			
			foreach(CColumn loColumn in poColumns)
			{
				if (loFields.GetAttributeBySchemaName(loColumn.ColumnName) == null)
				{
					// At the first column with no matching attribute, error 8468 is raised with
					// the column and entity names and validation stops; columns already processed
					// keep their new entity name and data type.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_DOES_NOT_EXIST,"CQueryAnalyser:ValidateColumns ",new string[]{loColumn.ColumnName,loEntity.SchemaName});
					return false;
				}

				loColumn.EntityName = loEntity.SchemaName;
				loColumn.DataType = moddmsHelper.GetQueryColumnValueDataType(loFields.GetAttributeBySchemaName(loColumn.ColumnName).FieldType);
			}

			return true;
		}

		private bool GetColumns(CViewColumns poColumns)
		{
			foreach(CColumn loColumn in poColumns)
			{
				moColumns.Add(moddmsHelper.AddQueryColumn(loColumn.ColumnName,
					loColumn.DataType,loColumn.EntityName,loColumn.Alias,
					loColumn.Position,loColumn.ColumnID));
			}

			return true;
		}

		private bool SetColumnID(CViewColumns poColumns)
		{
			int llCtrValue = 0;
			string lsIDName = "";

			foreach(CColumn loCol in poColumns)
			{
				// The id is the alias with spaces removed, otherwise the column name with spaces
				// removed; a column with neither keeps its existing id.
				if(loCol.Alias.Length > 0)				
					loCol.ColumnID = loCol.Alias.Replace(" ","");
				else if(loCol.ColumnName.Length > 0)				
					loCol.ColumnID = loCol.ColumnName.Replace(" ","");

				if(loCol.ColumnID.Length > 0)
				{
					llCtrValue = 0;
					lsIDName = loCol.ColumnID;

					// Suffixes are tried until free, e.g. a third column aliased Name becomes
					// Name2 when Name and Name1 are already taken.
					while(mcolColumnIds.Exist(lsIDName))
					{
						llCtrValue++;
						lsIDName = loCol.ColumnID + llCtrValue.ToString();
					}

					loCol.ColumnID = lsIDName;
					// Only columns that end up with a non-empty id receive a position.
					mlListOrder = mlListOrder + 1;
					loCol.Position = mlListOrder;
					mcolColumnIds.SetValue(loCol.ColumnID,loCol.Position.ToString());
				}
			}

			return true;
		}
		private bool GetConditionAttributeType(Condition poCondtion)
		{
			IField loField = moEntity.Attributes.GetAttributeBySchemaName(poCondtion.AttributeName);
			// An attribute name not found on the entity leaves the condition's type unchanged and
			// still counts as success.
			if(loField != null)
				poCondtion.AttributeType = loField.FieldType;

			return true;
		}

		private bool AssignIds(CJoinExpression poJoin)
		{
			mlJoinIDCtr++;

			// Join ids follow visiting order, e.g. the second join reached in one AssignIdsToQuery
			// call is J2.
			poJoin.JoinID = "J" + mlJoinIDCtr.ToString();
					
			return SetColumnID(poJoin.Columns);
		}

		private bool ConditionAttributeType(ConditionExpression poConditionExp, CEntity poEntity)
		{
			bool retVal = false;
			ActiveMode loMode = ActiveMode.amNotset;

			if(poConditionExp == null)
				retVal = true;
			else
			{
				moEntity = poEntity;
				// The caller's mode is saved and restored around the nested walk, so a join pass
				// can type a join's criteria and then keep visiting joins in its own mode.
				loMode = meActiveMode;
				meActiveMode = ActiveMode.amSetConditionAttributeType;
				retVal = ((IComposite)poConditionExp).Accept(this);
				meActiveMode = loMode;
			}

			return retVal;
		}

		private bool GetJoinCriteriaAttributeType(CJoinExpression poJoin)
		{
			bool retVal = false;
			CEntity loTempEntity = null;

			if(poJoin.Criteria == null)
				retVal = true;
			else
			{
				// Criteria resolve against the join's primary entity when it matches the current
				// entity, ignoring case, otherwise against its related entity.
				if(String.Compare(poJoin.PrimaryEntityName,msCurrentLinkedEntity,true) == 0)
				{
					loTempEntity = moDB.Schema.Entities.GetEntityByName(poJoin.PrimaryEntityName);
					retVal = ConditionAttributeType(poJoin.Criteria,loTempEntity);
				}
				else
				{
					loTempEntity = moDB.Schema.Entities.GetEntityByName(poJoin.RelatedEntityName);
					retVal = ConditionAttributeType(poJoin.Criteria,loTempEntity);
				}
			}
			
			return retVal;
		}

		private bool ValidateJoinColumns(CJoinExpression poJoin)
		{
			bool retVal = false;

		
			// A join with no columns passes at once.
			retVal = poJoin.Columns.Count == 0;
					
			if(retVal == true)
				return retVal;

			if(String.Compare(poJoin.PrimaryEntityName,msCurrentLinkedEntity,true) == 0)
				retVal = ValidateColumns(poJoin.Columns,poJoin.PrimaryEntityName);
			else
				retVal = ValidateColumns(poJoin.Columns,poJoin.RelatedEntityName);
					
					
			return retVal;
		}
		
		private bool GetJoinColumns(CJoinExpression poJoin)
		{
			bool retVal = false;

		
			retVal = poJoin.Columns.Count == 0;
					
			if(retVal == true)
				return retVal;
		
			return GetColumns(poJoin.Columns);
		}

		private bool CheckUniqueColumnIdConstraint(ILeaf poLeaf)
		{
			return false;
		}

		private bool AnalyseMultiTableCriteria(Condition poCondition)
		{
			IField loField = null;
			loField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(poCondition.AttributeName);
		
			if (loField == null)
			{
				// An unknown attribute raises error 8302 and counts as a failure.
				modErrorHandling.RaiseError(modErrorNumbers.ERR_UNREGISTERED_ATTRIBUTE,"CQueryAnalyser:IVisitor_Visit",new string[]{poCondition.AttributeName});
				return false;
			}

			// True only when the attribute's entity id equals the primary entity's OID.
			return moPrimaryEntity.OID == loField.EntityID;
		}

		private bool GenerateDistinctOIDs(CJoinExpression poJoin)
		{
			bool retVal = true;

			// A join that brings in columns while its primary entity is the current one rules out
			// distinct OIDs.
			if((poJoin.Columns.Count > 0) && (String.Compare(poJoin.PrimaryEntityName,msCurrentLinkedEntity,true) == 0))
				retVal = false;

			return retVal;
		}

		private string PushEntity(string psCurrentLinkedEntity,CJoinExpression poJoin)
		{
			string retVal = "";

			// Moves to whichever side of the join is not current, e.g. with Users current and a
			// join from Users to Addresses the new current entity is Addresses, recorded as
			// mapping back to Users.
			if(String.Compare(poJoin.PrimaryEntityName,psCurrentLinkedEntity,true) == 0)
				retVal = poJoin.RelatedEntityName;
			else
				retVal = poJoin.PrimaryEntityName;

			mcolLinkedEntity.SetValue(retVal,psCurrentLinkedEntity);

			return retVal;
		}

		private string PushLinkedEntity(string psCurrentLinkedEntity,CJoinExpression poJoin)
		{
			string retVal = "";

			// Unlike PushEntity, this always moves to the join's primary entity, whichever side is
			// current.
			retVal = poJoin.PrimaryEntityName;

			mcolLinkedEntity.SetValue(retVal,psCurrentLinkedEntity);

			return retVal;
		}

		private string Pop(string psCurrentLinkedEntity)
		{
			// Returns the entity recorded when the given one was entered, or an empty string if
			// none was recorded.
			return mcolLinkedEntity.GetValue(psCurrentLinkedEntity,"");
		}

		#region IVisitor

		bool IVisitor.Visit(ILeaf poLeaf)
		{		
			bool retVal = false;

			// Each mode casts the leaf to the type it expects, so a leaf of another type throws an
			// invalid cast; amNotset and unmatched modes yield false.
			switch(meActiveMode)
			{
				case ActiveMode.amAnalyseMultiTableCriteria:
					retVal = AnalyseMultiTableCriteria((Condition)poLeaf);					
					break;
				case ActiveMode.amAssignIDs:
					retVal = AssignIds((CJoinExpression) poLeaf);					
					break;
				case ActiveMode.amCanGenerateDistinctOIDs:
					retVal = GenerateDistinctOIDs((CJoinExpression) poLeaf);					
					break;
				case ActiveMode.amCheckUniqueColumnIdConstraint:
					retVal = CheckUniqueColumnIdConstraint(poLeaf);
					break;
				case ActiveMode.amGetCustomQueryColumns:
					retVal = GetJoinColumns((CJoinExpression)poLeaf);
					break;
				case ActiveMode.amHasValidColumns:
					retVal = ValidateJoinColumns((CJoinExpression) poLeaf);
					break;
				case ActiveMode.amSetJoinConditionAttributeType:
					retVal = GetJoinCriteriaAttributeType((CJoinExpression) poLeaf);
					break;
				case ActiveMode.amSetConditionAttributeType:
					retVal = GetConditionAttributeType((Condition) poLeaf);
					break;
				default:
					break;
			}

			return retVal;
		}

		bool IVisitor.VisitEnter(IComposite poComposite)
		{
			bool retVal = false;
			ConditionExpression loTempCondition = null;

			retVal = true;

			if(meActiveMode == ActiveMode.amCanGenerateDistinctOIDs)
				msCurrentLinkedEntity = PushLinkedEntity(msCurrentLinkedEntity,(CJoinExpression)poComposite);

			if(meActiveMode == ActiveMode.amSetJoinConditionAttributeType ||
				meActiveMode == ActiveMode.amHasValidColumns)
				msCurrentLinkedEntity = PushEntity(msCurrentLinkedEntity,(CJoinExpression)poComposite);

			if(meActiveMode == ActiveMode.amSetConditionAttributeType )
			{
				loTempCondition = (ConditionExpression)poComposite;

				if((loTempCondition.ConditionExpressions.Count == 0) &&
					(loTempCondition.Conditions.Count == 0))
					retVal = false;

				loTempCondition = null;
			}

			return retVal;
		}

		bool IVisitor.VisitLeave(IComposite poComposite)
		{
			// Undoes the VisitEnter step for the same modes, so the current entity returns to
			// where it was once a join is left.
			if(meActiveMode == ActiveMode.amCanGenerateDistinctOIDs)
				msCurrentLinkedEntity = Pop(msCurrentLinkedEntity);

			if(meActiveMode == ActiveMode.amSetJoinConditionAttributeType ||
				meActiveMode == ActiveMode.amHasValidColumns)
				msCurrentLinkedEntity = Pop(msCurrentLinkedEntity);

			return true;
		}
		#endregion
		private enum ActiveMode
		{
			amNotset = 0,
			amAnalyseMultiTableCriteria = 1,
			amAssignIDs = 2,
			amCanGenerateDistinctOIDs = 3,
			amCheckUniqueColumnIdConstraint = 4,
			amGetCustomQueryColumns = 5,
			amHasValidColumns = 6,
			amSetConditionAttributeType = 7,
			amSetJoinConditionAttributeType = 8
		}
	}//end of CQueryAnalyser
}//end of namespace
