/*
 * Reads and writes activity instance rows in tblActivityInstance by building MySQL statement text
 * and passing it to the IConnection given to Init, which must be called before any other method.
 * Delete and Add run inside a connection session that is ended with true on success and with false
 * before rethrowing on failure, while GetCurrentState, Update and ChangeAIState execute directly.
 * GetTaskByID and Load join tblActivities so each row also carries ActivityName. Load turns query
 * XML into WHERE and ORDER BY clauses through ParseFilter, which resolves attribute names against
 * the column map built once by GetAttributes.
 */
using System;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfmysql
{
	///************************************************************************************************************************
	/// <summary>
	/// ActiviyInstanceDP class
	/// </summary>
	///************************************************************************************************************************
	public class CActivityInstanceDP : IActivityInstanceDP, IDataSource
	{
		/// <summary>
		/// Bit masks tested against the state arguments of ChangeAIState; AIS_ACTIVE holds every
		/// bit of AI_STARTED plus 0x4, so any value containing all AIS_ACTIVE bits also contains
		/// all AI_STARTED bits.
		/// </summary>
		private const int AI_STARTED = 0x04000000;
		private const int AIS_ACTIVE = 0x04000004;
		private const int AI_FINISHED = 0x08000000;

		/// <summary>
		/// Set only by Init; every data method dereferences it, so calling one before Init throws
		/// NullReferenceException.
		/// </summary>
		private IConnection moConn;
		/// <summary>
		/// Column map built on the first GetAttributes call and reused for the lifetime of this
		/// object.
		/// </summary>
		private CAttributes moAttributes;
	
		///<summary>
		///	Initialized the connection class for the dataprovide
		///</summary>
		///<param name="poConn">Connection object</param>
		public void Init(IConnection poConn)
		{
			this.moConn = poConn;
		}

		///<summary>
		///	Delete the activity instance with a specified id
		///</summary>
		///<param name="piActivityInstanceID">Activity instance id</param>
		///<returns>TRUE, if the activity instance is deleted otherwise FALSE</returns>
		public bool Delete(int piActivityInstanceID)
		{
			string sSQLStatement;
			bool bDeleted;
			// The session is opened before building the statement so that the catch block can end
			// it with false and rethrow; the commit on success happens after the try block.
			moConn.StartSession();
			try
			{
			sSQLStatement = "DELETE FROM tblActivityInstance WHERE ActivityInstanceID = " + piActivityInstanceID.ToString();
			// True only when at least one row was removed; an unknown id returns false rather than
			// throwing.
			bDeleted = moConn.ExecuteNonQuery(sSQLStatement) > 0;
			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
	        moConn.EndSession(true);
			return bDeleted;
		}

		///<summary>
		///	Get the current state of the activity instance
		///</summary>
		///<param name="pTaskID">Activity instance id</param>
		///<returns>Current state of the activity instance, 0 if it cannot be read</returns>
		public int GetCurrentState(int pTaskID)
		{
			int iResult = 0;
			string sSQLStatement;
			sSQLStatement = "SELECT State FROM tblActivityInstance WHERE ActivityInstanceID = " + pTaskID.ToString();
			// int.TryParse leaves iResult at 0 when the returned text is not an integer, so an
			// unreadable State and a stored State of 0 look the same to the caller.
			int.TryParse(moConn.ExecuteScalar(sSQLStatement, "0"), out iResult);

			return iResult;
		} //GetCurrentState

		///<summary>
		///	Get the activity instances with the specified task id
		///</summary>
		///<param name="TaskID">Task id</param>
		///<returns>ListIterator of activity instances</returns>
		public IListIterator GetTaskByID(int TaskID)
		{
			string sSQLStatement;

			// Because of the inner join, an instance whose FKActivityID has no matching
			// tblActivities row is never returned.
			sSQLStatement = "SELECT tblActivityInstance.*,tblActivities.ActivityName " 
				+ " FROM tblActivityInstance INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQLStatement += " WHERE ActivityInstanceID = " + TaskID.ToString();
			return moConn.Execute(sSQLStatement);
		}

		///<summary>
		///	Load all activity instance records capable with specified filter
		///</summary>
		///<param name="psQueryXML">Filter XML</param>
		///<returns>ListIterator of activity instances</returns>
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQLStatement;
			sSQLStatement = "SELECT tblActivityInstance.*,tblActivities.ActivityName " 
				+ " FROM tblActivityInstance INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			// The clause text from ParseFilter is appended after the join; when it contains only
			// blanks, every joined row is returned in the order the database picks.
			sSQLStatement = sSQLStatement + " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQLStatement);
		}

		///<summary>
		///	Add a new activity instance
		///</summary>
		///<param name="poParams">Parameters of activity instance new record</param>
		///<returns>Activity instance id</returns>
		public int Add(params object[] poParams)
		{
			int ActivityInstanceID = 0;
			// The result stays -1 when the insert affects no rows.
			ActivityInstanceID = -1;

			// poParams must hold at least 25 elements whose runtime types match these casts
			// exactly (boxed Int32, DateTime, String); a wrong type or short array throws here,
			// before the session opens, so nothing needs rolling back.
			Int32 _0_state = ((Int32)poParams[0]);
			String _1_ScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[1]);
			String _2_ScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[2]);
			String _3_DisplayName = "'" + modGeneral.GetQuotedString((String)poParams[3], true) + "'";
			Int32 _4_FKActivityID = ((Int32)poParams[4]);
			Int32 _5_FKProcInstanceID = ((Int32)poParams[5]);
			// Positions do not follow column order: ActivityType comes from index 7 and
			// ActivityHandlerType from index 6.
			Int32 _6_ActivityType = ((Int32)poParams[7]);
			// Min is read from index 9 and Max from index 8; a null string here throws at .Length,
			// whereas ResourceSet and ActivityNote use IsNullOrEmpty and accept null.
			String _7_Min = ((String)poParams[9]);
			// Non-empty text becomes a quoted literal and empty text becomes the SQL NULL keyword,
			// so "5" is written as '5' (after GetQuotedString) and "" as NULL.
			if (_7_Min.Length > 0) {
				_7_Min = "'" + modGeneral.GetQuotedString(_7_Min, true) + "'";
			}
			else {
				_7_Min = "NULL";
			}
			String _8_Max = ((String)poParams[8]);
			if (_8_Max.Length > 0) {
				_8_Max = "'" + modGeneral.GetQuotedString(_8_Max, true) + "'";
			}
			else {
				_8_Max = "NULL";
			}
			String _9_Threshold = ((String)poParams[10]);
			if (_9_Threshold.Length > 0) {
				_9_Threshold = "'" + modGeneral.GetQuotedString(_9_Threshold, true) + "'";
			}
			else {
				_9_Threshold = "NULL";
			}
			// ActivityInstanceIndex is always quoted, so empty input is stored as '' rather than
			// NULL.
			String _10_ActivityInstanceIndex = "'" + modGeneral.GetQuotedString((String)poParams[13], true) + "'";
			Int32 _11_ActivityHandlerType = ((Int32)poParams[6]);
			Int32 _12_Trigger = ((Int32)poParams[11]);
			String _13_ExtendedAttributes = ((String)poParams[12]);
			if (_13_ExtendedAttributes.Length > 0) {
				_13_ExtendedAttributes = "'" + modGeneral.GetQuotedString(_13_ExtendedAttributes, false) + "'";
			}
			else {
				_13_ExtendedAttributes = "NULL";
			}
			String _14_ResourceSet = (String)poParams[14];

			// Null and empty both map to NULL for this column.
			if (string.IsNullOrEmpty(_14_ResourceSet))
			{
				_14_ResourceSet = "NULL";
			}
			else
			{
				_14_ResourceSet = "'" + modGeneral.GetQuotedString(_14_ResourceSet, false) + "'";
			}

			Int32 _15_FKSplitInstanceID = ((Int32)poParams[15]);
			Int32 _16_FKPathInstanceID = ((Int32)poParams[16]);
			// Thread and process definition ids are strings and are always quoted, never NULL.
			String _17_FKThreadInstanceID = "'" + modGeneral.GetQuotedString((String)poParams[17], true) + "'";
			String _18_FKActivityProcDefID = "'" + modGeneral.GetQuotedString((String)poParams[18], true) + "'";
			// No quotes are added around dates here, so ConvertDateTimeIntoSQLFormat must return a
			// complete SQL literal.
			String _19_ScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[19]);
			String _20_CreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[20]);
			String _21_StartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[21]);
			String _22_FinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[22]);
			Int32 _23_Priority = ((Int32)poParams[23]);

			String _24_ActivityNote = (String)poParams[24];

			if (string.IsNullOrEmpty(_24_ActivityNote))
			{
				_24_ActivityNote = "NULL";
			}
			else
			{
				_24_ActivityNote = "'" + modGeneral.GetQuotedString(_24_ActivityNote, false) + "'";
			}

			// The session covers both the id allocation and the insert so that both are committed
			// or both rolled back.
			moConn.StartSession();
			try
			{
			// int.Parse throws FormatException on non-integer text from GetNextID; the catch below
			// ends the session with false and rethrows.
			ActivityInstanceID = int.Parse(modGeneral.GetNextID(moConn, -14));

			string SqlStatement;
			// The VALUES list must stay in the same order as the column list; backticks quote
			// names such as Trigger, which is a MySQL reserved word.
			SqlStatement = "INSERT INTO tblActivityInstance " +
				" (ActivityInstanceID,`State`,`ScheduledStartTime`,`ScheduledTimeout`,`DisplayName`,`FKActivityID`,`FKProcInstanceID`,`ActivityType`,`Min`,`Max`,`Threshold`,`ActivityInstanceIndex`,`ActivityHandlerType`,`Trigger`,`ExtendedAttributes`,`ResourceSet`,FKSplitInstanceID,FKPathInstanceID,FKThreadInstanceID,FKActivityProcDefID,ScheduledEndTime,CreatedOn,StartedOn,FinishedOn,Priority,ActivityNote) VALUES (" + 
				ActivityInstanceID.ToString() + "," + _0_state.ToString() + "," + _1_ScheduledStartTime + "," + _2_ScheduledTimeout + "," + _3_DisplayName + "," + _4_FKActivityID.ToString() + "," + _5_FKProcInstanceID.ToString() + "," + _6_ActivityType.ToString() + "," + _7_Min + "," +
				_8_Max + "," + _9_Threshold + "," + _10_ActivityInstanceIndex + "," + _11_ActivityHandlerType.ToString() + "," + _12_Trigger.ToString() + "," + _13_ExtendedAttributes + "," + _14_ResourceSet + "," + 
				_15_FKSplitInstanceID.ToString() + "," + _16_FKPathInstanceID.ToString() + "," + _17_FKThreadInstanceID + "," + _18_FKActivityProcDefID + "," + _19_ScheduledEndTime + "," +
				_20_CreatedOn + "," + _21_StartedOn + "," + _22_FinishedOn + "," + _23_Priority.ToString() + "," + _24_ActivityNote + ")";

			// With zero affected rows the method returns -1, yet the session is still ended with
			// true.
			if(moConn.ExecuteNonQuery(SqlStatement) == 0)
			{
				ActivityInstanceID = -1;
			}

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			return ActivityInstanceID;
		}

		///<summary>
		///	Update the specified activity instance record
		///</summary>
		///<param name="ActivityInstanceID">Activity instance id</param>
		///<param name="poParams">Activity instance parameters needed to be update</param>
		///<returns>TRUE, if the activity instance record is a successfully updated otherwise FALSE</returns>
		public bool Update(int ActivityInstanceID, params object[] poParams)
		{
			bool SuccessFlag = false;

			// Same positional layout and quoting rules as Add, including the swapped Min (index 9)
			// and Max (index 8) positions.
			Int32 _0_state = ((Int32)poParams[0]);
			String _1_ScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[1]);
			String _2_ScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[2]);
			String _3_DisplayName = "'" + modGeneral.GetQuotedString((String)poParams[3], true) + "'";
			Int32 _4_FKActivityID = ((Int32)poParams[4]);
			Int32 _5_FKProcInstanceID = ((Int32)poParams[5]);
			Int32 _6_ActivityType = ((Int32)poParams[7]);
			String _7_Min = (String)poParams[9];
			if (_7_Min.Length > 0) {
				_7_Min = "'" + modGeneral.GetQuotedString(_7_Min, true) + "'";
			}
			else {
				_7_Min = "NULL";
			}
			String _8_Max = (String)poParams[8];
			if (_8_Max.Length > 0) {
				_8_Max = "'" + modGeneral.GetQuotedString(_8_Max, true) + "'";
			}
			else {
				_8_Max = "NULL";
			}
			String _9_Threshold = ((String)poParams[10]);
			if (_9_Threshold.Length > 0) {
				_9_Threshold = "'" + modGeneral.GetQuotedString(_9_Threshold, true) + "'";
			}
			else {
				_9_Threshold = "NULL";
			}
			String _10_ActivityInstanceIndex = "'" + modGeneral.GetQuotedString((String)poParams[13], true) + "'";
			Int32 _11_ActivityHandlerType = ((Int32)poParams[6]);
			Int32 _12_Trigger = ((Int32)poParams[11]);
			String _13_ExtendedAttributes = (String)poParams[12];
			if (_13_ExtendedAttributes.Length > 0) {
				_13_ExtendedAttributes = "'" + modGeneral.GetQuotedString(_13_ExtendedAttributes, false) + "'";
			}
			else {
				_13_ExtendedAttributes = "NULL";
			}

			String _14_ResourceSet = (String)poParams[14];

			if (string.IsNullOrEmpty(_14_ResourceSet))
			{
				_14_ResourceSet = "NULL";
			}
			else
			{
				// Reads poParams[14] again; this is the same value already held in
				// _14_ResourceSet.
				_14_ResourceSet = "'" + modGeneral.GetQuotedString((String)poParams[14], false) + "'";
			}

			Int32 _15_FKSplitInstanceID = ((Int32)poParams[15]);
			Int32 _16_FKPathInstanceID = ((Int32)poParams[16]);
			String _17_FKThreadInstanceID = "'" + modGeneral.GetQuotedString((String)poParams[17], true) + "'";
			String _18_FKActivityProcDefID = "'" + modGeneral.GetQuotedString((String)poParams[18], true) + "'";
			String _19_ScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[19]);
			String _20_CreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[20]);
			String _21_StartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[21]);
			String _22_FinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[22]);
			Int32 _23_Priority = ((Int32)poParams[23]);

			String _24_ActivityNote = (String)poParams[24];

			if (string.IsNullOrEmpty(_24_ActivityNote))
			{
				_24_ActivityNote = "NULL";
			}
			else
			{
				_24_ActivityNote = (String)poParams[24];
				_24_ActivityNote = "'" + modGeneral.GetQuotedString(_24_ActivityNote, false) + "'";
			}

			// Unlike Add and Delete, this statement runs without StartSession or EndSession.
			string SqlStatement;
			// Every column except the id is overwritten, so callers must pass the full current
			// values, not only the changed ones.
			SqlStatement = "UPDATE tblActivityInstance SET " +
				" `State` = " + _0_state.ToString() + ",`ScheduledStartTime` = " + _1_ScheduledStartTime + ",`ScheduledTimeout` = " + _2_ScheduledTimeout + ",`DisplayName` = " + _3_DisplayName + ",`FKActivityID` = " + _4_FKActivityID.ToString() + ",`FKProcInstanceID` = " + _5_FKProcInstanceID.ToString() + ",`ActivityType` = " + _6_ActivityType.ToString() + ",`Min` = " + _7_Min + ",`Max` = " + _8_Max + 
			",`Threshold` = " + _9_Threshold + ",`ActivityInstanceIndex` = " + _10_ActivityInstanceIndex + ",`ActivityHandlerType` = " + _11_ActivityHandlerType.ToString() + ",`Trigger` = " + _12_Trigger.ToString() + ",`ExtendedAttributes` = " + _13_ExtendedAttributes + ",`ResourceSet` = " + _14_ResourceSet + ",`FKSplitInstanceID` = " + _15_FKSplitInstanceID.ToString() + ",`FKPathInstanceID` = " + _16_FKPathInstanceID.ToString() + ",`FKThreadInstanceID` = " + _17_FKThreadInstanceID + ",`FKActivityProcDefID` = " + _18_FKActivityProcDefID + ",`ScheduledEndTime` = " + _19_ScheduledEndTime + ",`CreatedOn` = " + _20_CreatedOn + ",`StartedOn` = " + _21_StartedOn + ",`FinishedOn` = " + _22_FinishedOn + ",`Priority` = " + _23_Priority.ToString() + ",`ActivityNote` = " + _24_ActivityNote + " WHERE ActivityInstanceID = " + ActivityInstanceID.ToString();

			// True only when a row with this id matched.
			if (moConn.ExecuteNonQuery(SqlStatement) > 0)
			{
				SuccessFlag = true;
			}

			return SuccessFlag;
		}

		///<summary>
		///	Update the activity instance state to a new one
		///</summary>
		///<param name="pActivityInstanceID">Activity instance id</param>
		///<param name="pState">New activity instance state</param>
		///<param name="pSubState">Substate of new activity instance state</param>
		///<param name="pPreserveOldState">preserve old state if True</param>
		///<param name="pReason">Reason for new state</param>
		///<returns>TRUE, if the record is successfully updated otherwise FALSE</returns>
		public bool ChangeAIState (int pActivityInstanceID, int pState, int pSubState, bool pPreserveOldState = false, string pReason = "")
		{
			string sSQLStatement = string.Empty;
			// Without preserve, State is replaced by pSubState; with preserve, pSubState is ORed
			// into the stored bits, so no bit is ever cleared (stored 0x1 with sub-state 0x4
			// becomes 0x5). pState itself is never written.
			if (!pPreserveOldState)
			{
				sSQLStatement = "UPDATE tblActivityInstance SET `State` = " + pSubState.ToString();
			}
			else
			{
				sSQLStatement = "UPDATE tblActivityInstance SET `State` = `State` | " + pSubState.ToString();
			}

			// StartedOn is stamped only when pState has all AI_STARTED bits and pSubState has all
			// AIS_ACTIVE bits; otherwise FinishedOn is stamped when pState has all AI_FINISHED
			// bits. With pState 0x04000000 and pSubState 0x04000004, StartedOn is set; with
			// pSubState 0x04000000 the 0x4 bit is missing, so only the finished check runs, and it
			// fails.
			if ((pState & AI_STARTED) == AI_STARTED 
				&& ((pSubState & AIS_ACTIVE) == AIS_ACTIVE))
			{
				// DateTime.Now is local time, not UTC.
				sSQLStatement += " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
			}
			else if ((pState & AI_FINISHED) == AI_FINISHED )
			{
				sSQLStatement += " ,FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
			}

			// ActivityNote is always overwritten; the default empty reason is written as a quoted
			// empty string, not NULL.
			sSQLStatement += " ,ActivityNote = '" + modGeneral.GetQuotedString(pReason, false) + "'";
			sSQLStatement += " WHERE ActivityInstanceID = " + pActivityInstanceID.ToString();
			return (moConn.ExecuteNonQuery(sSQLStatement)>0 ? true : false);
		}

		///<summary>
		///	Prepare the attribute list
		///</summary>
		private CAttributes GetAttributes() 
		{
			// Built only once; later calls return the same instance.
			if(moAttributes == null)
			{
				moAttributes = new CAttributes();
				// These registrations are the only attribute names that filter and order-by XML
				// can refer to; ParseFilter reads an entry's EntityAlias and SchemaName to write
				// alias.column.
				moAttributes.Add("tblActivityInstance", "ActivityInstanceID", "ActivityInstanceID", EnumQueryDataType.dtLong);
				moAttributes.Add("tblActivityInstance", "State", "State", EnumQueryDataType.dtBitMask);
				moAttributes.Add("tblActivityInstance", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "DisplayName", "DisplayName", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLookup);
				moAttributes.Add("tblActivityInstance", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
				moAttributes.Add("tblActivityInstance", "ActivityType", "ActivityType", EnumQueryDataType.dtEnumerator);
				moAttributes.Add("tblActivityInstance", "Min", "Min", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "Max", "Max", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "Threshold", "Threshold", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "ActivityInstanceIndex", "ActivityInstanceIndex", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "ActivityHandlerType", "ActivityHandlerType", EnumQueryDataType.dtEnumerator);
				moAttributes.Add("tblActivityInstance", "Trigger", "Trigger", EnumQueryDataType.dtEnumerator);
				moAttributes.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
				moAttributes.Add("tblActivityInstance", "ResourceSet", "ResourceSet", EnumQueryDataType.dtMemo);
				moAttributes.Add("tblActivityInstance", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
				moAttributes.Add("tblActivityInstance", "FKPathInstanceID", "FKPathInstanceID", EnumQueryDataType.dtLookup);
				moAttributes.Add("tblActivityInstance", "FKSplitInstanceID", "FKSplitInstanceID", EnumQueryDataType.dtLookup);
				moAttributes.Add("tblActivityInstance", "FKThreadInstanceID", "FKThreadInstanceID", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "FKActivityProcDefID", "FKActivityProcDefID", EnumQueryDataType.dtText);
				moAttributes.Add("tblActivityInstance", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
				moAttributes.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
				// ActivityName is registered against tblActivities, which Load joins, so it can be
				// filtered and sorted like the instance columns.
				moAttributes.Add("tblActivities", "ActivityName", "ActivityName", EnumQueryDataType.dtText);
			}
			return moAttributes;
		}

		///<summary>
		///	Validate the filter
		///</summary>
		///<param name="psQueryXML">Filter XML</param>
		private string ParseFilter(string psQueryXML)
		{
			string sSQLStatement = string.Empty;
			string sSQLOrderByClause = string.Empty;
			CAttribute oAttrib = null;
			CQuery oQuery = null;

			oQuery = new CQuery();
			// An empty XML string is passed straight to FromXML.
			oQuery.FromXML(psQueryXML);

			CAttributes oAttributes = GetAttributes();

			// A WHERE clause is added only when the criteria produce non-blank text.
			if (oQuery.Criteria != null)
			{
				CConditionToStringBuilder sb = new CConditionToStringBuilder();
				sSQLStatement = sb.ToStringHashCode(oQuery.Criteria, oAttributes);

				if (sSQLStatement.Trim().Length > 0)
				{
					sSQLStatement = " WHERE " + sSQLStatement;
				}
			}

			// OrderBy is dereferenced without a null check.
			if (oQuery.OrderBy.Count > 0)
			{
				sSQLOrderByClause = "";

				foreach (COrderExpression oOrderBy in oQuery.OrderBy)
				{
					// Each order-by attribute name must be one registered in GetAttributes.
					oAttrib = oAttributes.Item(oOrderBy.AttributeName);

					if(oOrderBy.SortOrder == EnumSortOrder.soAscending)
					{
						// Every term is prefixed with a comma; the first comma is removed after
						// the loop.
						sSQLOrderByClause = sSQLOrderByClause + "," + oAttrib.EntityAlias + "." + oAttrib.SchemaName + " ASC";
					}
					else
					{
						sSQLOrderByClause = sSQLOrderByClause + "," + oAttrib.EntityAlias + "." + oAttrib.SchemaName + " DESC";
					}
					oAttrib = null;
				}

				if (sSQLOrderByClause.Trim().Length > 0)
				{
					// Dropping the first character removes the leading comma, so
					// ",tblActivityInstance.State ASC,tblActivities.ActivityName DESC" becomes "
					// ORDER BY  tblActivityInstance.State ASC,tblActivities.ActivityName DESC".
					sSQLOrderByClause = " " + sSQLOrderByClause.Substring(1, sSQLOrderByClause.Length - 1);
					sSQLOrderByClause = " ORDER BY " + sSQLOrderByClause;
				}
			}

			// The result always contains at least one space, even when neither clause is produced.
			return sSQLStatement  + " " + sSQLOrderByClause;
		}
	}
}
