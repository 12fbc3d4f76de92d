/*
 * Reads and writes workflow activity-instance rows in tblActivityInstance through an IConnection,
 * which Init must supply before any data method runs. Add and Update take 25 positional values and
 * turn each into an SQL literal: text becomes N'...', empty optional text becomes NULL, and dates
 * are formatted by modGeneral. Add and Delete run their statement between StartSession and
 * EndSession. They pass true on success, or pass false and rethrow if an exception occurs. Update,
 * ChangeAIState and the reads run without a session. Load appends WHERE and ORDER BY text that
 * ParseFilter builds from an XML query, using a column table that GetAttributes builds on first
 * use.
 */
using Renrato.Workflow.Common;
using System;
using WkfHelper;

namespace wkfmssql
{
	public class CActivityInstanceDP : WkfHelper.IActivityInstanceDP, IDataSource
	{
		/// <summary>
		/// Set only by Init. Every method that reads or writes rows goes through it, so calling one
		/// before Init throws a NullReferenceException.
		/// </summary>
		private IConnection moConn;
		/// <summary>
		/// Built on the first GetAttributes call and reused by every later ParseFilter call on this
		/// instance.
		/// </summary>
		private CAttributes moAttributes;
		
		/// <summary>
		/// Returns true whenever no exception occurs, even if no row had this ID, because the
		/// affected-row count is ignored.
		/// </summary>
		public bool Delete(int piActivityInstanceID)
		{
			this.moConn.StartSession();
			try
			{
			string sSQL = "DELETE FROM tblActivityInstance WHERE ActivityInstanceID = " + piActivityInstanceID.ToString();
			this.moConn.ExecuteNonQuery(sSQL);
			}
			catch
			{
				// The session is closed with false before the exception propagates, so a failed
				// delete never reaches EndSession(true).
				this.moConn.EndSession(false);
				throw;
			}
			this.moConn.EndSession(true);
			return true;
		}

		/// <summary>
		/// Passes "0" to ExecuteScalar as the default value. TryParse leaves state at 0 for any
		/// result that is not an integer, so callers cannot tell a missing row from a stored state
		/// of 0.
		/// </summary>
		public int GetCurrentState(int pTaskID)
		{
			int state = 0;
			string sSQL = "SELECT State FROM tblActivityInstance WHERE ActivityInstanceID = " + pTaskID;
			int.TryParse(this.moConn.ExecuteScalar(sSQL, "0"), out state);
			return state;
		}

		/// <summary>
		/// The inner join drops an instance whose FKActivityID has no matching tblActivities row,
		/// so such a task comes back as an empty result.
		/// </summary>
		public IListIterator GetTaskByID(int piTaskID)
		{
			string sSQL = "SELECT tblActivityInstance.*,tblActivities.ActivityName  FROM tblActivityInstance INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQL += " WHERE ActivityInstanceID = " + piTaskID.ToString();
			return this.moConn.Execute(sSQL);
		}

		/// <summary>
		/// Uses the same join as GetTaskByID, with only the criteria and ordering from ParseFilter
		/// appended to it.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT tblActivityInstance.*,tblActivities.ActivityName  FROM tblActivityInstance INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQL = sSQL + " " + this.ParseFilter(psQueryXML);
			return this.moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Expects at least 25 boxed values in this order: 0 State, 1 scheduled start, 2 timeout, 3
		/// display name, 4 activity ID, 5 process instance ID, 6 handler type, 7 activity type, 8
		/// Max, 9 Min, 10 Threshold, 11 Trigger, 12 extended attributes, 13 index, 14 resource set,
		/// 15 split and 16 path instance IDs, 17 thread and 18 proc-def IDs (strings), 19–22 end,
		/// created, started, finished times, 23 priority, 24 note. The casts unbox, so an element
		/// of the wrong type (a long instead of an int, for example) throws InvalidCastException.
		/// </summary>
		public int Add(params object[] Params)
		{
			int ai = 0;

			// -1 is returned only when the insert runs but affects no row. Other failures throw
			// instead.
			ai = -1;
			int State = (int)Params[0];
			string SST = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[1]);
			string SST2 = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
			string DN = "N'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
			int FKAid = (int)Params[4];
			int FKPid = (int)Params[5];
			int AHT = (int)Params[6];
			int AType = (int)Params[7];
			string Max = (string)Params[8];
			// Max, Min, Threshold and EA call .Length, so they must be non-null strings. An empty
			// string becomes the SQL keyword NULL instead of a quoted value.
			if (Max.Length > 0)
			{
				Max = "N'" + modGeneral.GetQuotedString(Max, true) + "'";
			}
			else
			{
				Max = "NULL";
			}
			string Min = (string)Params[9];
			if (Min.Length > 0)
			{
				Min = "N'" + modGeneral.GetQuotedString(Min, true) + "'";
			}
			else
			{
				Min = "NULL";
			}
			string Threshold = (string)Params[10];
			if (Threshold.Length > 0)
			{
				Threshold = "N'" + modGeneral.GetQuotedString(Threshold, true) + "'";
			}
			else
			{
				Threshold = "NULL";
			}
			int Trigger = (int)Params[11];
			string EA = (string)Params[12];
			if (EA.Length > 0)
			{
				// Extended attributes are quoted with false as GetQuotedString's second argument,
				// unlike Max, Min and Threshold, which pass true.
				EA = "N'" + modGeneral.GetQuotedString(EA, false) + "'";
			}
			else
			{
				EA = "NULL";
			}
			string Index = "N'" + modGeneral.GetQuotedString((string)Params[13], true) + "'";
			string ResourceSet = (string)Params[14];
			// ResourceSet and ActivityNote are checked with IsNullOrEmpty, so a null element is
			// accepted here and stored as NULL.
			if (string.IsNullOrEmpty(ResourceSet))
			{
				ResourceSet = "NULL";
			}
			else
			{
				ResourceSet = "N'" + modGeneral.GetQuotedString(ResourceSet, false) + "'";
			}
			int FKSIid = (int)Params[15];
			int FKPIid = (int)Params[16];
			// The thread and proc-def IDs are written as quoted text, while the split and path
			// instance IDs at 15 and 16 are written as bare integers.
			string FKTIid = "N'" + modGeneral.GetQuotedString((string)Params[17], true) + "'";
			string FKAPDid = "N'" + modGeneral.GetQuotedString((string)Params[18], true) + "'";
			string SETime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[19]);
			string CO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[20]);
			string SO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[21]);
			string FO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[22]);
			int Priority = (int)Params[23];
			string ActivityNote = (string)Params[24];
			if (string.IsNullOrEmpty(ActivityNote))
			{
				ActivityNote = "NULL";
			}
			else
			{
				ActivityNote = "N'" + modGeneral.GetQuotedString(ActivityNote, false) + "'";
			}
			this.moConn.StartSession();
			try
			{
			// The new ID is taken inside the same session as the insert, so it falls under the
			// same EndSession outcome. Convert.ToInt32 throws if GetNextID returns something that
			// does not fit an int.
			ai = Convert.ToInt32(modGeneral.GetNextID(this.moConn, -14));
			// The column list does not follow the Params order: Min comes before Max, and the
			// handler type comes after the index. Each value below is placed to match its column,
			// so any new column must be added at the same position in both lists.
			string sSQL = "INSERT INTO tblActivityInstance " +
				" (ActivityInstanceID," +
				"[State]," +
				"[ScheduledStartTime]," +
				"[ScheduledTimeout]," +
				"[DisplayName]," +
				"[FKActivityID],[FKProcInstanceID]," +
				"[ActivityType]," +
				"[Min]," +
				"[Max]," +
				"[Threshold]," +
				"[ActivityInstanceIndex]," +
				"[ActivityHandlerType]," +
				"[Trigger]," +
				"[ExtendedAttributes]," +
				"[ResourceSet],FKSplitInstanceID,FKPathInstanceID,FKThreadInstanceID,FKActivityProcDefID,ScheduledEndTime,CreatedOn,StartedOn,FinishedOn,Priority,ActivityNote) VALUES (" +
				ai.ToString() + "," +
				State.ToString() + "," +
				SST + "," +
				SST2 + "," +
				DN + "," +
				FKAid.ToString() + "," +
				FKPid.ToString() + "," +
				AType.ToString() + "," +
				Min + "," +
				Max + "," +
				Threshold + "," +
				Index + "," +
				AHT.ToString() + "," +
				Trigger.ToString() + "," +
				EA + "," +
				ResourceSet + "," +
				FKSIid.ToString() + "," +
				FKPIid.ToString() + "," +
				FKTIid + "," +
				FKAPDid + "," +
				SETime + "," +
				CO + "," +
				SO + "," +
				FO + "," +
				Priority.ToString() + "," +
				ActivityNote + ")";
			// When no row is inserted, the method returns -1 but still ends the session with true.
			if (this.moConn.ExecuteNonQuery(sSQL) == 0)
			{
				ai = -1;
			}
			}
			catch
			{
				this.moConn.EndSession(false);
				throw;
			}
			this.moConn.EndSession(true);
			return ai;
		}

		/// <summary>
		/// Uses the same 25-element layout and null rules as Add and overwrites every column except
		/// the key. Returns true only when at least one row matched piActivityInstanceID.
		/// </summary>
		public bool Update(int piActivityInstanceID, params object[] Params)
		{
			bool result = false;

			int State = (int)Params[0];
			string SST = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[1]);
			string SST2 = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
			string DN = "N'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
			int FKAid = (int)Params[4];
			int FKPid = (int)Params[5];
			int AHT = (int)Params[6];
			int AType = (int)Params[7];
			string Max = (string)Params[8];
			if (Max.Length > 0)
			{
				Max = "N'" + modGeneral.GetQuotedString(Max, true) + "'";
			}
			else
			{
				Max = "NULL";
			}
			string Min = (string)Params[9];
			if (Min.Length > 0)
			{
				Min = "N'" + modGeneral.GetQuotedString(Min, true) + "'";
			}
			else
			{
				Min = "NULL";
			}
			string Threshold = (string)Params[10];
			if (Threshold.Length > 0)
			{
				Threshold = "N'" + modGeneral.GetQuotedString(Threshold, true) + "'";
			}
			else
			{
				Threshold = "NULL";
			}
			int Trigger = (int)Params[11];
			string EA = (string)Params[12];
			if (EA.Length > 0)
			{
				EA = "N'" + modGeneral.GetQuotedString(EA, false) + "'";
			}
			else
			{
				EA = "NULL";
			}
			string Index = "N'" + modGeneral.GetQuotedString((string)Params[13], true) + "'";
			string ResourceSet = (string)Params[14];
			if (string.IsNullOrEmpty(ResourceSet))
			{
				ResourceSet = "NULL";
			}
			else
			{
				ResourceSet = "N'" + modGeneral.GetQuotedString((string)Params[14], false) + "'";
			}
			int FKSIid = (int)Params[15];
			int FKPIid = (int)Params[16];
			string FKTIid = "N'" + modGeneral.GetQuotedString((string)Params[17], true) + "'";
			string FKAPDid = "N'" + modGeneral.GetQuotedString((string)Params[18], true) + "'";
			string SETime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[19]);
			string CO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[20]);
			string SO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[21]);
			string FO = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[22]);
			int priority = (int)Params[23];
			string ActivityNote = (string)Params[24];
			if (string.IsNullOrEmpty(ActivityNote))
			{
				ActivityNote = "NULL";
			}
			else
			{
				ActivityNote = "N'" + modGeneral.GetQuotedString(ActivityNote, false) + "'";
			}

			// ActivityInstanceID is used only in the WHERE clause, so an update can never change
			// an instance's key.
			string sSQL = "UPDATE tblActivityInstance SET " +
				" [State] = " + State.ToString() + "," +
				"[ScheduledStartTime] = " + SST + "," +
				"[ScheduledTimeout] = " + SST2 + "," +
				"[DisplayName] = " + DN + "," +
				"[FKActivityID] = " + FKAid.ToString() + "," +
				"[FKProcInstanceID] = " + FKPid.ToString() + "," +
				"[ActivityType] = " + AType.ToString() + "," +
				"[Min] = " + Min + "," +
				"[Max] = " + Max + "," +
				"[Threshold] = " + Threshold + "," +
				"[ActivityInstanceIndex] = " + Index + "," +
				"[ActivityHandlerType] = " + AHT.ToString() + "," +
				"[Trigger] = " + Trigger.ToString() + "," +
				"[ExtendedAttributes] = " + EA + "," +
				"[ResourceSet] = " + ResourceSet + "," +
				"[FKSplitInstanceID] = " + FKSIid.ToString() + "," +
				"[FKPathInstanceID] = " + FKPIid.ToString() + "," +
				"[FKThreadInstanceID] = " + FKTIid + "," +
				"[FKActivityProcDefID] = " + FKAPDid + "," +
				"[ScheduledEndTime] = " + SETime + "," +
				"[CreatedOn] = " + CO + "," +
				"[StartedOn] = " + SO + "," +
				"[FinishedOn] = " + FO + "," +
				"[Priority] = " + priority.ToString() + "," +
				"[ActivityNote] = " + ActivityNote +
				" WHERE ActivityInstanceID = " + piActivityInstanceID.ToString();
			if (this.moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Only pSubState is written to State; pState only decides which timestamp to set. For
		/// example, with a stored State of 4 and pSubState 1, the result is 5 when
		/// pPreserveOldState is true (bitwise OR in SQL) and 1 when it is false.
		/// </summary>
		public bool ChangeAIState(int pActivityInstanceID, int pState, int pSubState, bool pPreserveOldState = false, string pReason = "")
		{
			bool result = false;
			string sSQL = string.Empty;
			if (!pPreserveOldState)
			{
				sSQL = "UPDATE tblActivityInstance SET " +
					"[State] = " + pSubState.ToString();
			}
			else
			{
				sSQL = "UPDATE tblActivityInstance SET " +
					"[State] = " + "[State]" + " | " + pSubState;
			}
			// StartedOn is set only when pState has the running bit and pSubState has the running
			// sub-state bit. Otherwise FinishedOn is set if pState contains the 134217728 bit
			// mask, and if neither holds, no timestamp changes. Both use DateTime.Now, which is
			// local time.
			if ((pState & (int)EnumCaseState.csRunning) == (int)EnumCaseState.csRunning && (pSubState & (int)EnumCaseState.csSubStateRunning) == (int)EnumCaseState.csSubStateRunning)
			{
				sSQL = sSQL + " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
			}
			else if ((pState & 134217728) == 134217728)
			{
				sSQL = sSQL + " ,FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
			}
			// ActivityNote is replaced on every call, including when pReason is left at its
			// default, so an earlier note is always lost.
			sSQL = sSQL + " ,ActivityNote = N'" + modGeneral.GetQuotedString(pReason) + "'";
			sSQL = sSQL + " WHERE ActivityInstanceID = " + pActivityInstanceID.ToString();
			if (this.moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Stores the connection without checking it. All later queries and sessions use this
		/// single object.
		/// </summary>
		public void Init(IConnection poConn)
		{
			this.moConn = poConn;
		}
		
		/// <summary>
		/// Each entry pairs a table with a column and a query data type. ParseFilter passes the
		/// whole set to the condition builder and looks up sort attributes in it. The tblActivities
		/// ActivityName entry lets queries filter and sort on the joined column.
		/// </summary>
		private CAttributes GetAttributes()
		{
			if (this.moAttributes == null)
			{
				this.moAttributes = new CAttributes();
				this.moAttributes.Add("tblActivityInstance", "ActivityInstanceID", "ActivityInstanceID", EnumQueryDataType.dtLong);
				this.moAttributes.Add("tblActivityInstance", "State", "State", EnumQueryDataType.dtBitMask);
				this.moAttributes.Add("tblActivityInstance", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "DisplayName", "DisplayName", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLookup);
				this.moAttributes.Add("tblActivityInstance", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
				this.moAttributes.Add("tblActivityInstance", "ActivityType", "ActivityType", EnumQueryDataType.dtEnumerator);
				this.moAttributes.Add("tblActivityInstance", "Min", "Min", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "Max", "Max", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "Threshold", "Threshold", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "ActivityInstanceIndex", "ActivityInstanceIndex", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "ActivityHandlerType", "ActivityHandlerType", EnumQueryDataType.dtEnumerator);
				this.moAttributes.Add("tblActivityInstance", "Trigger", "Trigger", EnumQueryDataType.dtEnumerator);
				this.moAttributes.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
				this.moAttributes.Add("tblActivityInstance", "ResourceSet", "ResourceSet", EnumQueryDataType.dtMemo);
				this.moAttributes.Add("tblActivityInstance", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
				this.moAttributes.Add("tblActivityInstance", "FKPathInstanceID", "FKPathInstanceID", EnumQueryDataType.dtLookup);
				this.moAttributes.Add("tblActivityInstance", "FKSplitInstanceID", "FKSplitInstanceID", EnumQueryDataType.dtLookup);
				this.moAttributes.Add("tblActivityInstance", "FKThreadInstanceID", "FKThreadInstanceID", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "FKActivityProcDefID", "FKActivityProcDefID", EnumQueryDataType.dtText);
				this.moAttributes.Add("tblActivityInstance", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
				this.moAttributes.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
				this.moAttributes.Add("tblActivities", "ActivityName", "ActivityName", EnumQueryDataType.dtText);
			}
			return this.moAttributes;
		}

		/// <summary>
		/// Returns a fragment of the form " WHERE ... ORDER BY ...", where either part may be
		/// empty. SQL ignores the extra spaces when both parts are empty.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			string sFilter = string.Empty;
			string order = string.Empty;
			CAttribute oAttribute = null;
			CQuery oQuery = new CQuery();
			oQuery.FromXML(psQueryXML);
			CAttributes oAttributes = this.GetAttributes();
			if (oQuery.Criteria != null)
			{
				CConditionToStringBuilder oCondition2SqlBuilder = new CConditionToStringBuilder();
				sFilter = oCondition2SqlBuilder.ToStringHashCode(oQuery.Criteria, oAttributes);
				// A condition that produces only whitespace adds no WHERE, so the query returns
				// all joined rows.
				if (sFilter.Trim().Length >= 1)
				{
					sFilter = " WHERE " + sFilter;
				}
			}
			// OrderBy is read without a null check, so the query object must always provide a
			// collection here.
			if (oQuery.OrderBy.Count > 0)
			{
				order = "";
				foreach (COrderExpression oOrder in oQuery.OrderBy)
				{
					// Each sort attribute must be in the GetAttributes set, because its
					// EntityAlias and SchemaName are read right away.
					oAttribute = oAttributes.Item(oOrder.AttributeName);
					if (oOrder.SortOrder == EnumSortOrder.soAscending)
					{
						// Every term starts with a comma, and Substring(1) later removes the first
						// one. For example, sorting on A ascending and then B descending builds
						// ",T.A ASC,T.B DESC", which becomes " ORDER BY  T.A ASC,T.B DESC".
						order = order + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " ASC";
					}
					else
					{
						order = order + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " DESC";
					}
					oAttribute = null;
				}
				if (order.Trim().Length >= 1)
				{
					order = " " + order.Substring(1);
					order = " ORDER BY " + order;
				}
			}
			// The two parts are joined with a space, so the filter always comes before the
			// ordering, as SQL requires.
			return sFilter + " " + order;
		}
	}
}
