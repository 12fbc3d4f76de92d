/*
 * Stores workflow messages with their recipients and attachments in database tables through the
 * IConnection passed to Init, which must be called before any other method. Inserts take new keys
 * from modGeneral.GetNextID, and all SQL is built as text with string values quoted by modGeneral
 * helpers. Add, AddReceipent, DeleteReceipent, Delete and SendMessage run inside a connection
 * session, which ends with true on success and false when an exception escapes; Update and the
 * read methods open no session. Query XML is split by ParseFilter into columns, FROM, WHERE/ORDER
 * BY and a row limit, and Load joins these pieces into a SELECT. A negative ID given to
 * GetMessageById or Delete is read as a negated recipient PartyID.
 */
using System;

using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfmysql
{
	public class CMessageDP : IMessageDP ,IDataSource
	{
		#region private memebrs
		
		/// <summary>
		/// Connection supplied by Init and used by every query, so Init must run first.
		/// </summary>
		IConnection moConn;
		/// <summary>
		/// Attribute map built on first use by GetAttributes and reused by every later ParseFilter
		/// call.
		/// </summary>
		CAttributes moAttributes;

		/// <summary>
		/// Custom numeric format tail used by Add for the message token: each '0' is a digit
		/// placeholder, so the ID is padded with zeros to ten digits.
		/// </summary>
		const string DEFAULT_COUNT_STR = "0000000000";

		/// <summary>
		/// State and Direction values that SendMessage matches and writes: an open outgoing message
		/// is closed, and its copy is stored as incoming.
		/// </summary>
		const int STATE_CLOSE = 1;
		const int STATE_OPEN = 0;
		const int DIR_OUT = 1;
		const int DIR_IN = 0;

		#endregion

		#region public methods

		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}

		/// <summary>
		/// Maps each queryable attribute of the message and recipient tables to a query data type.
		/// ParseFilter looks attributes up here to qualify sort columns and to decide whether the
		/// recipient table must be joined.
		/// </summary>
		CAttributes  GetAttributes()
		{
			if(moAttributes == null)
			{
				moAttributes = new CAttributes();
				moAttributes.Add("tblMessages","MessageID","MessageID",EnumQueryDataType.dtLong); 
				moAttributes.Add("tblMessages","Subject","Subject",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","Message","Message",EnumQueryDataType.dtMemo); 
				moAttributes.Add("tblMessages","SenderID","SenderID",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","SenderType","SenderType",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","SenderName","SenderName",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","SenderEmailID","SenderEmailID",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","MessageType","MessageType",EnumQueryDataType.dtEnumerator); 
				moAttributes.Add("tblMessages","MessageToken","MessageToken",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMessages","MessageDate","MessageDate",EnumQueryDataType.dtDateTime); 
				moAttributes.Add("tblMessages","HasAttachments","HasAttachments",EnumQueryDataType.dtBool); 
				moAttributes.Add("tblMessages","Direction","Direction",EnumQueryDataType.dtEnumerator); 
				moAttributes.Add("tblMessages","Priority","Priority",EnumQueryDataType.dtEnumerator); 
				moAttributes.Add("tblMessages","State","State",EnumQueryDataType.dtBitMask); 
				
				moAttributes.Add("tblMsgReceipent","PartyID","PartyID",EnumQueryDataType.dtLong); 
				moAttributes.Add("tblMsgReceipent","RecepientID","RecepientID",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMsgReceipent","RecepientType","RecepientType",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMsgReceipent","RecepientName","RecepientName",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMsgReceipent","RecepientEmailID","RecepientEmailID",EnumQueryDataType.dtText); 
				moAttributes.Add("tblMsgReceipent","FKMessageID","FKMessageID",EnumQueryDataType.dtLookup); 
				moAttributes.Add("tblMsgReceipent","DisplayMask","DisplayMask",EnumQueryDataType.dtBitMask); 
				
			}
			return moAttributes;
		}

		/// <summary>
		/// Parts of a SELECT that ParseFilter fills and Load concatenates. FilterCondition carries
		/// both the WHERE and the ORDER BY text, and a MaxRows of -1 means no LIMIT.
		/// </summary>
		private  struct FilterInfo
		{
			public string FilterCondition;
			public int MaxRows;
			public string FromClause;
			public string Distinct;
			public string Columns;

			public static FilterInfo CreateInstance()
			{
				FilterInfo oInfo = new FilterInfo();
				oInfo.FilterCondition = string.Empty;
				oInfo.FromClause = string.Empty;
				oInfo.Distinct = string.Empty;
				// The * default never reaches SQL, because ParseFilter always replaces it with an
				// explicit column list.
				oInfo.Columns = "*";
				return oInfo;
			}
		}

		/// <summary>
		/// Parses the query XML into a CQuery, then builds the WHERE text from its criteria and the
		/// ORDER BY text from its sort list. It chooses a plain or joined FROM clause and a column
		/// set that depends on whether EntityName is tblReceivedMessages.
		/// </summary>
		FilterInfo ParseFilter(string psQueryXML)
		{
			FilterInfo oFilterInfo = FilterInfo.CreateInstance();
			string sFilterCriteria = string.Empty;
			string sFilterSort = string.Empty;

			CAttribute oAttr = null;

			CQuery oQuery = new CQuery();
			oQuery.FromXML(psQueryXML);
			CAttributes oAttributes = GetAttributes();

			if(oQuery.Criteria!=null)
			{
				CConditionToStringBuilder sb = new CConditionToStringBuilder();
				// The builder turns the criteria tree into condition text using the attribute map.
				// Only non-blank text gets the WHERE prefix, so an empty criteria block adds
				// nothing.
				sFilterCriteria = sb.ToStringHashCode(oQuery.Criteria,oAttributes);
				if(sFilterCriteria.Trim().Length>0)
				{
					sFilterCriteria = " WHERE " + sFilterCriteria;
				}
			}

			if(oQuery.OrderBy.Count>0)
			{
				sFilterSort = "";
				// Each sort term is prefixed with a comma and qualified as alias.column, so two
				// terms build ',T1.C1 DESC,T2.C2 ASC'.
				foreach(COrderExpression order in oQuery.OrderBy)
				{
					oAttr = oAttributes.Item(order.AttributeName);
					if(order.SortOrder==EnumSortOrder.soAscending)
					{
						sFilterSort = sFilterSort + "," + oAttr.EntityAlias + "." + 
							oAttr.SchemaName + " ASC";
					}
					else
					{
						sFilterSort = sFilterSort + "," + oAttr.EntityAlias + "." + 
							oAttr.SchemaName + " DESC";
					}
					oAttr = null;
				}
				if(sFilterSort.Trim().Length>0)
				{
					// Trims only the leading comma, then prepends ORDER BY.
					sFilterSort = " " + sFilterSort.TrimStart(new char[] {','});
					sFilterSort = " ORDER BY " + sFilterSort;
				}
			}

			// FromClause is still empty here, as CreateInstance left it. The scans below switch to
			// the joined FROM as soon as one referenced attribute has an EntityAlias different
			// from the query's EntityName, compared case-insensitively.
			if(string.IsNullOrEmpty(oFilterInfo.FromClause))
			{
				if(oQuery.Criteria!=null)
				foreach(CCondition condition in oQuery.Criteria.Conditions)
				{
					if(oAttributes.Item(condition.AttributeName).EntityAlias.ToLower()!=oQuery.EntityName.ToLower())
					{
						// The inner join yields one row per matching recipient, so DISTINCT is
						// added to collapse repeats of the same message.
						oFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
						oFilterInfo.Distinct = "DISTINCT";
						break;
					}
				}
				if(oQuery.Criteria!=null && string.IsNullOrEmpty(oFilterInfo.FromClause))
				{
					// Nested condition groups are scanned the same way, and the outer break stops
					// once any inner condition has set the join.
					foreach(CConditionExpression expr in oQuery.Criteria.ConditionExpressions)
					{
						foreach(CCondition condition in expr.Conditions )
						{
							if(oAttributes.Item(condition.AttributeName).EntityAlias.ToLower()!=oQuery.EntityName.ToLower())
							{
								oFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
								oFilterInfo.Distinct = "DISTINCT";
								break;
							}
						}
						if(oFilterInfo.FromClause.Length>0)
						{
							break;
						}
					}
				}
				if(string.IsNullOrEmpty(oFilterInfo.FromClause))
				{
					// A sort on an attribute of the other entity still needs the join, but leaves
					// Distinct empty.
					foreach(COrderExpression order in oQuery.OrderBy)
					{
						if(oAttributes.Item(order.AttributeName).EntityAlias.ToLower()!=oQuery.EntityName.ToLower())
						{
							oFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
							break;
						}
					}
				}
			}
	

			// Received view: one row per recipient, with MessageID aliased to the recipient's
			// PartyID and the real message ID returned as MessageOID. DISTINCT is cleared even
			// when the criteria set it.
			if(oQuery.EntityName == "tblReceivedMessages")
			{
				oFilterInfo.Columns = "tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID" +
					",tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";
				if(string.IsNullOrEmpty(oFilterInfo.FromClause))
				{
					oFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
				}
				oFilterInfo.Distinct = "";
			}
			else
			{
				// Plain view: DisplayMask is a constant 0, and both MessageID and MessageOID hold
				// tblMessages.MessageID, giving the same column names as the received view.
				oFilterInfo.Columns = "0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID" +
					",tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";
				if(string.IsNullOrEmpty(oFilterInfo.FromClause))
				{
					oFilterInfo.FromClause = "FROM tblMessages ";
				}
			}

			// WHERE and ORDER BY travel together here, and either part may be empty.
			oFilterInfo.FilterCondition = sFilterCriteria + " " + sFilterSort;
			oFilterInfo.MaxRows = oQuery.MaxRows;
			return oFilterInfo;
		}

		/// <summary>
		/// Inserts one message from 13 positional values and returns its new MessageID, or -1 when
		/// the insert affected no rows. The values are SenderID, Subject, Message, SenderType,
		/// SenderName, SenderEmailID, MessageType, MessageToken, MessageDate, HasAttachments,
		/// Direction, Priority and State.
		/// </summary>
		public int Add(params object[] poParams)
		{
			int iOutMessageID = 0;
			iOutMessageID = -1;
			string sSenderID = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[0]),true) + "'";
			string sSubject = System.Convert.ToString(poParams[1]);
			// Empty or null Subject and Message are stored as SQL NULL. The other text fields are
			// always quoted, and Convert.ToString turns a null into an empty string.
			if(string.IsNullOrEmpty(sSubject))
			{
				sSubject = "NULL";	
			}
			else
			{
				sSubject =  "'" + modGeneral.GetQuotedString(sSubject,true) + "'";
			}
			string sMessage = System.Convert.ToString(poParams[2]);
			if(string.IsNullOrEmpty(sMessage))
			{
				sMessage = "NULL";	
			}
			else
			{
				sMessage =  "'" + modGeneral.GetQuotedString(sMessage,false) + "'";
			}
			string sSenderType = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[3]),true) + "'";
			string sSenderName = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[4]),true) + "'";
			string sSenderEmailID = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[5]),true) + "'";
			// These are direct unboxing casts: index 6 and indexes 10 to 12 must be boxed int, 8 a
			// DateTime and 9 a bool. Any other type throws InvalidCastException before the session
			// starts.
			int  iMessageType = (int)(poParams[6]);
			string sMessageToken = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[7]),true) + "'";
			string sMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[8]);
			int iHasAttachments = System.Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat((bool)poParams[9]));
			int iDirection = (int)poParams[10];
			int iPriority = (int)poParams[11];
			int iState = (int)poParams[12];

			// From here on, any failure ends the session with false and rethrows. Otherwise the
			// session ends with true, including when the insert affected no rows.
			moConn.StartSession();
			try
			{


			//Get the next ID
			iOutMessageID = Int32.Parse(modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngMessageId));
			
			//Insert in DB
			string sSQL = " INSERT INTO tblMessages (MessageID,SenderID,Subject,Message,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State) VALUES ("
					+ iOutMessageID.ToString() + "," + sSenderID + "," + sSubject + "," + sMessage + "," + sSenderType + "," + sSenderName + "," + 
					sSenderEmailID + ","+ iMessageType.ToString() + "," + sMessageToken + "," + sMessageDate + "," + iHasAttachments.ToString() + "," 
					+ iDirection.ToString() + "," + iPriority.ToString() + "," + iState.ToString() + ")";

			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				// Replaces the caller's token with one built from the new ID. For example,
				// MessageType 3 and ID 42 give the format 'MSG:30000000000', which yields
				// 'MSG:30000000042'.
				sMessageToken = "'" + iOutMessageID.ToString("MSG:" + iMessageType.ToString() + DEFAULT_COUNT_STR) + "'";

				sSQL = " UPDATE tblMessages SET MessageToken = " + sMessageToken 
						+ " WHERE MessageID = " + iOutMessageID.ToString();
			
				moConn.ExecuteNonQuery(sSQL);
			}
			else
			{
				// -1 reports that no row was inserted, yet the session is still ended with true.
				iOutMessageID = -1;
			}

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			
			return iOutMessageID;
		}

		/// <summary>
		/// Inserts one recipient linked to piMessageID through FKMessageID and returns the new
		/// PartyID, or -1 when nothing was inserted. The positional values are RecepientID,
		/// RecepientType, RecepientName, RecepientEmailID and a DisplayMask that must be a boxed
		/// int.
		/// </summary>
		public int AddReceipent(int piMessageID,params object[] poParams)
		{
			int iOutMessageID = -1;
			string sReceipantID = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[0]),true) + "'";
			string sRecepientType = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[1]),true) + "'";
			string sRecepientName = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[2]),true) + "'";
			string sRecepientEMailiD = "'" + modGeneral.GetQuotedString(System.Convert.ToString(poParams[3]),true) + "'";
			int iDisplayMask = (int)(poParams[4]);

			moConn.StartSession();
			try
			{
			
			//Get the next ID
			iOutMessageID = Int32.Parse(modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngMsgRecepintId));
			
			//Insert in DB
			string sSQL = " INSERT INTO tblMsgReceipent (PartyID,RecepientID,RecepientType,RecepientName,RecepientEmailID,FKMessageID,DisplayMask) VALUES ("
				+ iOutMessageID.ToString() + "," + sReceipantID + "," + sRecepientType + "," + sRecepientName + "," + sRecepientEMailiD + "," + 
				piMessageID.ToString() + ","+ iDisplayMask.ToString() + ")";

			if(moConn.ExecuteNonQuery(sSQL) == 0)
			{
				iOutMessageID = -1;
			}

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
				   	
			return iOutMessageID;
		}

		/// <summary>
		/// Removes every recipient of the message whose name matches the quoted value; this may
		/// match none. Returns true whenever no exception escapes.
		/// </summary>
		public bool DeleteReceipent(int piMessageID, string RecepientName)
		{
			moConn.StartSession();
			try
			{

			string sSQL =  "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + piMessageID.ToString() + " AND RecepientName = '" + 
				modGeneral.GetQuotedString(RecepientName,true) + "'";

			moConn.ExecuteNonQuery(sSQL);

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);

			return true;
		}
	
		/// <summary>
		/// Returns all recipient columns for one message without opening a session.
		/// </summary>
		public IListIterator GetReceipentsForAMessage(int piMessageID)
		{
			string sSQL = "SELECT tblMsgReceipent.* FROM tblMsgReceipent ";
			sSQL = sSQL + " WHERE FKMessageID = " + piMessageID.ToString();
			return moConn.Execute(sSQL);
		}

		public IListIterator GetMessageById(int piMessageID)
		{
			string sSQL = string.Empty;
			
			// A negative ID is read as a negated PartyID. For example, -7 loads the message joined
			// to recipient 7, returning 7 as MessageID, the parent message ID as MessageOID, and
			// that recipient's DisplayMask.
			if(piMessageID<0)
			{
				piMessageID = piMessageID * (-1);
				sSQL = "SELECT tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID" +
					",Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State";
				sSQL = sSQL + " FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
				sSQL = sSQL + " WHERE tblMsgReceipent.PartyID = " + piMessageID.ToString() + "";
			}
			else
			{
				// A zero or positive ID selects the message row itself, with DisplayMask fixed at
				// 0 so the columns match the received view.
				sSQL = "SELECT 0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID" +
					",Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State ";
				sSQL = sSQL + " FROM tblMessages  ";
				sSQL = sSQL + " WHERE tblMessages.MessageId = " + piMessageID.ToString() + "";
			}

			return moConn.Execute(sSQL);
		}

		/// <summary>
		/// Runs the query described by psQueryXML using every part ParseFilter returns. The empty
		/// default is passed to CQuery.FromXML as it is.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			string sMaxRows = string.Empty;
			FilterInfo oFilterInfo = ParseFilter(psQueryXML);

			if(oFilterInfo.MaxRows==-1)
			{
				sMaxRows = "";
			}
			else
			{
				// Any MaxRows other than -1 becomes a limit; for example, 50 appends ' LIMIT 50'.
				sMaxRows = " LIMIT " + oFilterInfo.MaxRows.ToString();
			}
			
			string sSQL = "SELECT " + oFilterInfo.Distinct + " " + oFilterInfo.Columns + " " + oFilterInfo.FromClause + " " + 
				oFilterInfo.FilterCondition + " " +  sMaxRows;



			return moConn.Execute(sSQL);
		}

		/// <summary>
		/// Deletes a whole message, or just one recipient row when given a negated PartyID of a
		/// message that has other recipients. Returns true whenever no exception escapes.
		/// </summary>
		public bool Delete(int piMessageID)
		{
			string sSQL = string.Empty;
			int iCount = 0;
			int iOutMessageID = 0;
			int iCurrentID = 0;
		 
			moConn.StartSession();
			try
			{
			if(piMessageID<0)
			{
				iCurrentID = piMessageID * (-1);
				sSQL = "SELECT FKMessageID FROM tblMsgReceipent WHERE PartyID = " + iCurrentID.ToString();
				// iCount now holds the parent message ID, or 0 if the PartyID has no row.
				// iOutMessageID then holds how many recipients that message has.
				iCount = Convert.ToInt32(moConn.ExecuteScalar(sSQL,"0"));
				sSQL = "SELECT COUNT(*) FROM tblMsgReceipent WHERE FKMessageID = " + iCount.ToString();
				iOutMessageID = Convert.ToInt32(moConn.ExecuteScalar(sSQL,"0"));
			}
			else
			{
				iCount = piMessageID;
			}


			// The whole message is deleted for a positive ID (the recipient count stays 0) or when
			// the given recipient is the last one. For example, -7 whose message 42 has 3
			// recipients removes only PartyID 7; with 1 recipient, message 42 and its children are
			// removed.
			if(iCount>0 && iOutMessageID <= 1)
			{
				// Attachment and recipient rows are deleted before the message row they reference.
				sSQL = "DELETE FROM tblAttachments WHERE FKMessageID = " + iCount.ToString();
				moConn.ExecuteNonQuery(sSQL);

				sSQL = "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + iCount.ToString();
				moConn.ExecuteNonQuery(sSQL);

				sSQL = "DELETE FROM tblMessages WHERE MessageID = " + iCount.ToString();
				moConn.ExecuteNonQuery(sSQL);
			}
			else
			{
				// Also reached for input 0, which deletes rows with PartyID 0, and for a PartyID
				// with no row, which deletes nothing.
				sSQL = "DELETE FROM tblMsgReceipent WHERE PartyID = "+ iCurrentID.ToString();
				moConn.ExecuteNonQuery(sSQL);
			}
			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);

			return true;
		}

		/// <summary>
		/// Queries tblMsgReceipent alone and uses only the WHERE/ORDER BY text and row limit from
		/// ParseFilter. The FROM, join and column choices are ignored, so any column the filter
		/// names must resolve against that single table.
		/// </summary>
		public IListIterator LoadReceipent(string psQueryXML = "")
		{
			string sMaxRows = string.Empty;
			FilterInfo oFilterInfo = ParseFilter(psQueryXML);

			if(oFilterInfo.MaxRows==-1)
			{
				sMaxRows = "";
			}
			else
			{
				sMaxRows = "LIMIT " + oFilterInfo.MaxRows.ToString();
			}
			
			string sSQL = "SELECT tblMsgReceipent.* FROM tblMsgReceipent ";
			sSQL = sSQL + " " + oFilterInfo.FilterCondition + " " +  sMaxRows;
					
			return moConn.Execute(sSQL);
		}

		/// <summary>
		/// Closes an open outgoing message and stores a copy as incoming, then copies its
		/// recipients and attachments onto the copy, all in one session. Returns true when the
		/// close step changed a row.
		/// </summary>
		public  bool SendMessage(int plMessageID)
		{
			bool bOutResult = false;
			int iNewMessageID = 0;
			string sMessageToken = string.Empty;
			string sMessageDate = string.Empty;
			IListIterator oIterator = null;
			IListItem oItem = null;
			string sID = string.Empty;

			moConn.StartSession();
			try
			{

			// Only a message with this ID that is still open (State 0) and outgoing (Direction 1)
			// is closed. If no row changes, nothing is copied and false is returned.
			string sSQL = "UPDATE tblMessages SET State = " 
											+ STATE_CLOSE.ToString() + " WHERE MessageID = " 
											+ plMessageID.ToString() + " AND State = " + STATE_OPEN.ToString() + 
											" AND Direction = " + DIR_OUT.ToString() + "";

			if( moConn.ExecuteNonQuery(sSQL) > 0 )
			{
				// One timestamp string serves both as the copy's MessageDate and as the key for
				// finding the copy again below.
				sMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now);

				// This read runs after the close above, so the copied State is the closed value 1.
				sSQL = " SELECT Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State FROM tblMessages WHERE MessageId = " + 
					plMessageID.ToString();

				oIterator = moConn.Execute(sSQL);

				oIterator.Reset();
				
				while(oIterator.GetNext())
				{
					oItem = oIterator.CurrentItem();

					// Each copy gets a fresh MessageID, the shared timestamp and Direction 0. The
					// other values follow the column list in order, with empty text and null
					// enumerators written as NULL.
					sID = modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngMessageId);
					sSQL = " INSERT INTO tblMessages (";
					sSQL = sSQL +	
						"MessageID,MessageDate,Direction,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State ";
					sSQL = sSQL + ") VALUES (";
					sSQL = sSQL +	
						sID + "," + sMessageDate + "," + DIR_IN.ToString() + ",";

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("Subject"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("Subject")),true) + "',";
					}

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("Message"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("Message")),false) + "',";
					}

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderID"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("SenderID")),true) + "',";
					}

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderType"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("SenderType")),true)  + "',";
					}

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderName"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("SenderName")),true) + "',";
					}


					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderEmailID"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("SenderEmailID")),true)  + "',";
					}

					if(oItem.GetValue("MessageType")==null)
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + oItem.GetValue("MessageType").ToString() + ",";
					}

					if(string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("MessageToken"))))
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL + "'" + modGeneral.GetQuotedString(
							oItem.GetValue("MessageToken").ToString(),true) + "',";
					}

					// HasAttachments has no NULL branch, since Convert.ToBoolean turns a null
					// value into false.
					sSQL 	= sSQL + modGeneral.ConvertBoolToSQLFormat(
						Convert.ToBoolean(oItem.GetValue("HasAttachments"))) + ",";

					if(oItem.GetValue("Priority")==null)
					{
						sSQL 	= sSQL + "NULL,";
					}
					else
					{
						sSQL 	= sSQL +  oItem.GetValue("Priority").ToString() + ",";
					}

					if(oItem.GetValue("State")==null)
					{
						sSQL 	= sSQL + "NULL";
					}
					else
					{
						sSQL 	= sSQL + oItem.GetValue("State").ToString();
					}

					
					sSQL 	= sSQL + ")";

					moConn.ExecuteNonQuery(sSQL);
					oItem = null;
				}

				// The copy keeps the original MessageToken, so token, timestamp and incoming
				// direction together locate the new row's ID.
				sSQL = " SELECT MessageToken FROM tblMessages WHERE MessageID = " + plMessageID.ToString();
				sMessageToken = moConn.ExecuteScalar(sSQL,"");

				sSQL = " SELECT MessageID FROM tblMessages WHERE MessageToken = '" + 
					modGeneral.GetQuotedString(sMessageToken,true) 
					+ "' AND MessageDate = " + sMessageDate + " AND Direction = " + DIR_IN.ToString();
					
				// -1 is passed as ExecuteScalar's second argument and is the value the check below
				// treats as not found. In that case recipients and attachments are not copied, yet
				// true is still returned.
				iNewMessageID = Convert.ToInt32(moConn.ExecuteScalar(sSQL,(-1).ToString()));

				if(iNewMessageID != -1)
				{
					
					sSQL = " SELECT RecepientID,RecepientType,RecepientName,RecepientEmailID FROM tblMsgReceipent WHERE FKMessageID = " + plMessageID.ToString();

					oIterator = moConn.Execute(sSQL);

					oIterator.Reset();
				
					while(oIterator.GetNext())
					{
						oItem = oIterator.CurrentItem();

						// Recipients are re-linked to the copy with new PartyIDs and DisplayMask
						// reset to 0.
						sID = modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngMsgRecepintId);
						sSQL = " INSERT INTO tblMsgReceipent (PartyID,FKMessageID,RecepientID,RecepientType,RecepientName,RecepientEmailID,DisplayMask) VALUES (";
						sSQL = sSQL + sID + "," + iNewMessageID.ToString() + ",";
						
						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("RecepientID")),true) + "',";

							
						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("RecepientType")),true) + "',";


						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("RecepientName")),true)  + "',";

						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("RecepientEmailID")),true)  + "',";

						sSQL = sSQL + "0";

						sSQL 	= sSQL + ")";
						
						moConn.ExecuteNonQuery(sSQL);

						oItem = null;
					}

					sSQL = " SELECT AttachmentNumber,MimeType,FileName,Body FROM tblAttachments WHERE FKMessageID = " + plMessageID.ToString();

					oIterator = moConn.Execute(sSQL);

					oIterator.Reset();
				
					while(oIterator.GetNext())
					{
						oItem = oIterator.CurrentItem();

						// Attachments are duplicated under new AttachmentIDs with the same number,
						// MIME type, file name and body.
						sID = modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngAttachmentId);
						sSQL = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) VALUES (";
						sSQL = sSQL + sID + "," + iNewMessageID.ToString() + ",";

						sSQL = sSQL + oItem.GetValue("AttachmentNumber").ToString() + ",";

						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("MimeType")),true) + "',";
							
						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("FileName")),true) + "',";

						sSQL = sSQL + "'" + modGeneral.GetQuotedString(
							Convert.ToString(oItem.GetValue("Body")),false) + "'";

						sSQL 	= sSQL + ")";
						
						moConn.ExecuteNonQuery(sSQL);

						oItem = null;
					}
				}

				
				bOutResult = true;
			}

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);

			return bOutResult;
		}
	
		/// <summary>
		/// Overwrites every message column of the row whose ID parses from psMessageID, using 0
		/// when parsing fails. Values come in Add's order, plus DisplayMask at index 13 and a
		/// PartyID at index 14. No session is opened, and true is returned unless an exception
		/// escapes.
		/// </summary>
		public bool Update(string psMessageID, params object[] poParams)
		{
			int iDirection = 0;
			string sSenderID = "'" + modGeneral.GetQuotedString(Convert.ToString(poParams[0]),true) + "'";
			string sSubject = Convert.ToString(poParams[1]);
			if(string.IsNullOrEmpty(sSubject))
			{
				sSubject = "NULL";	
			}
			else
			{
				sSubject =  "'" + modGeneral.GetQuotedString(sSubject,true) + "'";
			}
			string sMessage = Convert.ToString(poParams[2]);
			if(string.IsNullOrEmpty(sMessage))
			{
				sMessage = "NULL";	
			}
			else
			{
				sMessage =  "'" + modGeneral.GetQuotedString(sMessage,false) + "'";
			}
			string sSenderType = "'" + modGeneral.GetQuotedString(Convert.ToString(poParams[3]),true) + "'";
			string sSenderName = "'" + modGeneral.GetQuotedString(Convert.ToString(poParams[4]),true) + "'";
			string sSenderEmailID = "'" + modGeneral.GetQuotedString(Convert.ToString(poParams[5]),true) + "'";
			// Unlike Add, numeric and bool values go through Convert, so any convertible type is
			// accepted; only MessageDate must be a boxed DateTime.
			int iMessageType = Convert.ToInt32(poParams[6]);
			string sMessageToken = "'" + modGeneral.GetQuotedString(Convert.ToString(poParams[7]),true) + "'";
			string sMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime) poParams[8]);
			int iHasAttachments =  Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat(Convert.ToBoolean(poParams[9])));
			int iDirectionIndex = Convert.ToInt32(poParams[10]);
			int  iPriority = Convert.ToInt32(poParams[11]);
			int iState = Convert.ToInt32(poParams[12]);
			int iDisplayMask = Convert.ToInt32(poParams[13]);
			
			// Index 10 is stored as Direction, and only when it is 0 is index 14 read as the
			// PartyID whose DisplayMask is set. For example, Direction 0 with PartyID 7 updates
			// recipient 7; other directions never read index 14.
			if(iDirectionIndex==0)
			{
				iDirection = Convert.ToInt32(poParams[14]);
			}
			else
			{
				iDirection = 0;
			}

			long lMessageID = 0;
			long.TryParse(psMessageID, out lMessageID);

			//Update in DB
			string sSQL = " UPDATE tblMessages SET " +
				" SenderID = " + sSenderID + "," + 
				"Subject = " + sSubject + "," + 
				"Message = " + sMessage + "," + 
				"SenderType = " + sSenderType + "," + 
				"SenderName = " + sSenderName + "," + 
				"SenderEmailID = " + sSenderEmailID + "," + 
				"MessageType = " + iMessageType.ToString() + "," + 
				"MessageToken = " + sMessageToken + "," + 
				"MessageDate = " + sMessageDate + "," + 
				"HasAttachments = " + iHasAttachments.ToString() + "," + 
				"Direction = " + iDirectionIndex.ToString() + "," + 
				"Priority = " + iPriority.ToString() + "," + 
				"State = " + iState.ToString() + 
				" WHERE MessageID = " + lMessageID.ToString();

			moConn.ExecuteNonQuery(sSQL);

			// A PartyID of 0 or below skips the recipient update.
			if(iDirection>0)
			{

				sSQL = " UPDATE tblMsgReceipent SET " +  	
					" DisplayMask = " + iDisplayMask.ToString() + 
					" WHERE PartyID = " + iDirection.ToString();

				moConn.ExecuteNonQuery(sSQL);
			}

			return true;
		}

		#endregion
	}
}
