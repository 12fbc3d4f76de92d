/*
 * Reads and writes workflow messages stored in tblMessages, their recipient rows in
 * tblMsgReceipent and, when copying or deleting, rows of tblAttachments. It does this by building
 * SQL text and running it through the IConnection passed to Init. Load and LoadReceipent turn a
 * query XML into SQL pieces through ParseFilter, which resolves attribute names with the map built
 * once by GetAttributes and decides whether tblMsgReceipent must be joined in. A positive message
 * id is a tblMessages.MessageID, while GetMessageById and Delete read a negative id as the negated
 * PartyID of one recipient row. The writing methods other than Update wrap their statements in
 * StartSession and EndSession, passing false before rethrowing an exception and true otherwise.
 */
using System;
using System.Linq;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    /// <summary>
    /// The Params arrays taken by Add, AddReceipent and Update are positional, and each index feeds
    /// one fixed column. All entries are read before any SQL runs, so a short array throws
    /// IndexOutOfRangeException before any statement executes.
    /// </summary>
    public class CMessageDP : IMessageDP, IDataSource
    {
        //Local variable(s) to hold property value(s)
        private IConnection moConn;

        /// <summary>
        /// Filled on first use by GetAttributes and then reused for the life of the instance.
        /// </summary>
        private Renrato.Workflow.Common.CAttributes moAttributes;

        /// <summary>
        /// Ten zero digits used as the tail of a custom numeric format in Add, which pads the new
        /// MessageID to at least ten digits inside MessageToken.
        /// </summary>
        const string DEFAULT_COUNT_STR = "0000000000";

        /// <summary>
        /// State and direction codes used by SendMessage to find an open outgoing message, close it
        /// and tag its copy as incoming.
        /// </summary>
        const int STATE_CLOSE = 1;
        const int STATE_OPEN = 0;

        const int DIR_OUT = 1;
        const int DIR_IN = 0;

        public void Init(IConnection poConn)
        {
            this.moConn = poConn;
        }

        /// <summary>
        /// Registers the queryable attributes of both tables once and returns the same collection
        /// on later calls. ParseFilter reads each attribute's EntityAlias and SchemaName from it to
        /// write ORDER BY text and to decide on the join.
        /// </summary>
        private Renrato.Workflow.Common.CAttributes GetAttributes()
        {
            if (moAttributes == null)
            {
                moAttributes = new Renrato.Workflow.Common.CAttributes();
                moAttributes.Add("tblMessages", "MessageID", "MessageID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblMessages", "Subject", "Subject", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "Message", "Message", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblMessages", "SenderID", "SenderID", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "SenderType", "SenderType", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "SenderName", "SenderName", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "SenderEmailID", "SenderEmailID", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "MessageType", "MessageType", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblMessages", "MessageToken", "MessageToken", EnumQueryDataType.dtText);
                moAttributes.Add("tblMessages", "MessageDate", "MessageDate", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblMessages", "HasAttachments", "HasAttachments", EnumQueryDataType.dtBool);
                moAttributes.Add("tblMessages", "Direction", "Direction", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblMessages", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblMessages", "State", "State", EnumQueryDataType.dtBitMask);

                // These are registered under tblMsgReceipent, so criteria and ordering can name
                // recipient columns such as DisplayMask alongside message columns.
                moAttributes.Add("tblMsgReceipent", "PartyID", "PartyID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblMsgReceipent", "RecepientID", "RecepientID", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientType", "RecepientType", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientName", "RecepientName", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientEmailID", "RecepientEmailID", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "FKMessageID", "FKMessageID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblMsgReceipent", "DisplayMask", "DisplayMask", EnumQueryDataType.dtBitMask);
            }
            return moAttributes;
        }

        /// <summary>
        /// Turns a query XML into the parts that Load and LoadReceipent splice into a SELECT: WHERE
        /// and ORDER BY text, the FROM clause, an optional DISTINCT, the column list and the row
        /// limit. The column list and FROM also depend on Query.EntityName.
        /// </summary>
        private FilterInfo ParseFilter(string psQueryXML)
        {
            FilterInfo Filter = FilterInfo.CreateInstance();

            string sFilter = string.Empty;
            string sOrderBy = string.Empty;

            CAttribute oAttribute = null;

            Renrato.Workflow.Common.CQuery Query = new Renrato.Workflow.Common.CQuery();
            Query.FromXML(psQueryXML);

            Renrato.Workflow.Common.CAttributes Attributes = GetAttributes();

            // Criteria is optional, and without it sFilter stays empty and no WHERE is emitted.
            // The builder output is only prefixed when it holds more than whitespace.
            if ((Query.Criteria != null))
            {
                CConditionToStringBuilder oConditionToStringBuilder = new CConditionToStringBuilder();
                sFilter = oConditionToStringBuilder.ToStringHashCode(Query.Criteria, Attributes);

                if (sFilter.Trim().Length > 0)
                {
                    sFilter = " WHERE " + sFilter;
                }
            }

            // Each order expression adds a comma, then alias.column, then ASC or DESC. For
            // example, Subject ascending then MessageDate descending gives a string starting with
            // a comma, and that first comma is stripped below.
            if ((Query.OrderBy.Count) > 0)
            {
                sOrderBy = "";

                foreach (Renrato.Workflow.Common.COrderExpression oOrderExpression in Query.OrderBy)
                {
                    oAttribute = Attributes.Item(oOrderExpression.AttributeName);
                    if (oOrderExpression.SortOrder == EnumSortOrder.ssAscending)
                    {
                        sOrderBy += "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " ASC";
                    }
                    else
                    {
                        sOrderBy += "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " DESC";
                    }
                    oAttribute = null;
                }

                // Only the leading comma is removed, and the space added here stays, so the clause
                // reads " ORDER BY  alias.column ASC,...", with a doubled space that SQL ignores.
                if (sOrderBy.Trim().Length > 0)
                {
                    sOrderBy = " " + sOrderBy.TrimStart(',');
                    sOrderBy = " ORDER BY " + sOrderBy;
                }
            }

            // Filter was just created with an empty FromClause, so this block runs on every call.
            // It picks the join when any attribute used belongs to an entity other than
            // Query.EntityName, comparing without regard to case.
            if (string.IsNullOrEmpty(Filter.FromClause))
            {
                // First pass over top-level conditions. The first mismatch sets the join and
                // DISTINCT, which collapses the duplicate rows the join yields for a message with
                // several matching recipients.
                if (Query.Criteria != null)
                foreach (CCondition oCriteria in Query.Criteria.Conditions)
                {
                    if (Query.EntityName.ToLower() != Attributes.Item(oCriteria.AttributeName).EntityAlias.ToLower())
                    {
                        Filter.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                        Filter.Distinct = "DISTINCT";
                        break;
                    }
                }
                // Second pass, made only when the first found nothing, over conditions one level
                // down inside ConditionExpressions. The inner break leaves only the inner loop, so
                // the Length check after it ends the outer loop too.
                if (string.IsNullOrEmpty(Filter.FromClause) && Query.Criteria != null)
                {
                    foreach (CConditionExpression oCriteriaExpression in Query.Criteria.ConditionExpressions)
                    {
                        foreach (CCondition oCriteria in oCriteriaExpression.Conditions)
                        {
                            if (Query.EntityName.ToLower() != Attributes.Item(oCriteria.AttributeName).EntityAlias.ToLower())
                            {
                                Filter.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                                Filter.Distinct = "DISTINCT";
                                break;
                            }
                        }
                        if (Filter.FromClause.Length > 0)
                        {
                            break;
                        }
                    }
                }
                // Ordering by a recipient attribute also needs the join, but this path leaves
                // DISTINCT empty.
                if (string.IsNullOrEmpty(Filter.FromClause))
                {
                    foreach (COrderExpression oOrderExpression in Query.OrderBy)
                    {
                        if (Attributes.Item(oOrderExpression.AttributeName).EntityAlias.ToLower() != Query.EntityName.ToLower())
                        {
                            Filter.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                            break;
                        }
                    }
                }
            }
            // tblReceivedMessages reads one row per recipient. The row exposes the recipient
            // PartyID as MessageID and the message id as MessageOID, so the join is forced.
            // DISTINCT is cleared even if set above, since the selected PartyID already makes rows
            // differ.
            if (Query.EntityName == "tblReceivedMessages")
            {
                Filter.Columns = "tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID,tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";
                if (string.IsNullOrEmpty(Filter.FromClause))
                {
                    Filter.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                }
                Filter.Distinct = "";
            }
            else
            {
                // Any other entity reads message columns with DisplayMask fixed at 0 and MessageID
                // repeated as MessageOID, giving the same column names as the received view. A
                // join chosen above is kept.
                Filter.Columns = "0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID,tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";
                if (string.IsNullOrEmpty(Filter.FromClause))
                {
                    Filter.FromClause = "FROM tblMessages ";
                }
            }
            // Either part may be empty, so with no criteria and no ordering the condition is a
            // single space.
            Filter.FilterCondition = sFilter + " " + sOrderBy;
            // Load and LoadReceipent treat -1 as no limit, and any other value becomes TOP n.
            Filter.MaxRows = Query.MaxRows;

            return Filter;
        }

        /// <summary>
        /// Inserts one tblMessages row from Params 0 to 12 (SenderID, Subject, Message, SenderType,
        /// SenderName, SenderEmailID, MessageType, MessageToken, MessageDate, HasAttachments,
        /// Direction, Priority, State). It returns the new MessageID, or -1 when the insert affects
        /// no row. Indices 6, 10, 11 and 12 are unboxed with (int), so they must be boxed Int32
        /// values; a long or short throws InvalidCastException.
        /// </summary>
        public int Add(params object[] Params)
        {
            int liMessageID = 0;

            liMessageID = -1;//invalid initial id, to be assigned once we get one

            // Sender fields are always quoted, so a null or empty entry is stored as an empty
            // string, since Convert.ToString turns null into one. Subject and Message become SQL
            // NULL instead when empty.
            string lsSenderID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[0]), true) + "'";

            string lsSubject = Convert.ToString(Params[1]);
            if (string.IsNullOrEmpty(lsSubject))
            {
                lsSubject = "NULL";
            }
            else
            {

                lsSubject = "'" + modGeneral.GetQuotedString(lsSubject, true) + "'";
            }

            string lsMessage = Convert.ToString(Params[2]);

            if (string.IsNullOrEmpty(lsMessage))
            {
                lsMessage = "NULL";
            }
            else
            {
                // Message is the only field here passed to GetQuotedString with false; every other
                // text field passes true.
                lsMessage = "'" + modGeneral.GetQuotedString(lsMessage, false) + "'";
            }

            string lsSenderType = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[3]), true) + "'";
            string lsSenderName = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[4]), true) + "'";
            string lsSenderEmailID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[5]), true) + "'";

            int liMessageType = (int)Params[6];

            string lsMessageToken = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[7]), true) + "'";

            // Params[8] must be a DateTime, while Params[9] may be anything Convert.ToBoolean
            // accepts. HasAttachments is stored as the integer form of the SQL boolean.
            string lsDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[8]);
            int liHasAttachments = Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat(Convert.ToBoolean(Params[9])));
            int liDirection = (int)Params[10];
            int liPriority = (int)Params[11];
            int liState = (int)Params[12];
            // The session spans ID allocation, the insert and the token update. An exception ends
            // it with false and rethrows; otherwise it ends with true, even when -1 is returned.
            this.moConn.StartSession();
            try
            {
            // Uses the same GetNextID argument, -18, that SendMessage uses when it creates message
            // copies.
            liMessageID = Convert.ToInt32(modGeneral.GetNextID(this.moConn, -18));
            string sQuery = " INSERT INTO tblMessages (MessageID,SenderID,Subject,Message,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State) VALUES (" +
                liMessageID + "," + lsSenderID + "," + lsSubject + "," + lsMessage + "," + lsSenderType + "," + lsSenderName + "," + lsSenderEmailID + "," + liMessageType + "," + lsMessageToken + "," + lsDate + "," + liHasAttachments + "," + liDirection + "," + liPriority + "," + liState + ")";

            // The caller's MessageToken from Params[7] is stored only until this point. Once the
            // row exists, it is replaced by a token built from the type and the new id.
            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                // Custom numeric format: the double-quoted part is literal text and the ten zeros
                // pad the id. For MessageType 3 and id 57, the format is "MSG:3" followed by ten
                // zeros, and the token becomes MSG:30000000057.
                lsMessageToken = "\"MSG:" + liMessageType + "\"" + DEFAULT_COUNT_STR;
                lsMessageToken = "'" + liMessageID.ToString(lsMessageToken) + "'";
                sQuery = " UPDATE tblMessages SET MessageToken = " + lsMessageToken + " WHERE MessageID = " + liMessageID;
                this.moConn.ExecuteNonQuery(sQuery);
            }
            else
            {
                liMessageID = -1;
            }

            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return liMessageID;
        }

        /// <summary>
        /// Adds one recipient row for piMessageID from Params 0 to 4 (RecepientID, RecepientType,
        /// RecepientName, RecepientEmailID, DisplayMask). It returns the new PartyID, or -1 when no
        /// row was inserted. Params[4] must be a boxed Int32.
        /// </summary>
        public int AddReceipent(int piMessageID, params object[] Params)
        {
            int liRecpPartyID = 0;

            liRecpPartyID = -1;//invalid initial id, to be assigned once we get one

            string RecepientID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[0]), true) + "'";
            string RecepientType = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[1]), true) + "'";
            string RecepientName = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[2]), true) + "'";
            string RecepientEmailID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[3]), true) + "'";

            int liDisplayMask = (int)Params[4];

            this.moConn.StartSession();
            try
            {

            // Uses the same GetNextID argument, -25, that SendMessage uses when copying
            // recipients.
            liRecpPartyID = Convert.ToInt32(modGeneral.GetNextID(this.moConn, -25));

            string sQuery = " INSERT INTO tblMsgReceipent (PartyID,RecepientID,RecepientType,RecepientName,RecepientEmailID,FKMessageID,DisplayMask) VALUES (" +
                liRecpPartyID + "," + RecepientID + "," + RecepientType + "," + RecepientName + "," + RecepientEmailID + "," + piMessageID + "," + liDisplayMask + ")";

            if (this.moConn.ExecuteNonQuery(sQuery) == 0)
            {
                liRecpPartyID = -1;
            }

            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return liRecpPartyID;
        }

        /// <summary>
        /// Removes every recipient row of the message with that RecepientName, so rows sharing the
        /// name go together. It returns true whether or not any row matched.
        /// </summary>
        public bool DeleteReceipent(int piMessageID, string psRecepientName)
        {
            this.moConn.StartSession();
            try
            {
            string sQuery = "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + piMessageID + " AND RecepientName = '" + modGeneral.GetQuotedString(psRecepientName, true) + "'";
            this.moConn.ExecuteNonQuery(sQuery);

            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return true;
        }

        /// <summary>
        /// Returns all tblMsgReceipent columns for the message, with no filtering on DisplayMask.
        /// </summary>
        public IListIterator GetReceipentsForAMessage(int piMessageID)
        {
            string sQuery = "SELECT tblMsgReceipent.* FROM tblMsgReceipent ";

            sQuery = sQuery + " WHERE FKMessageID = " + piMessageID;

            return this.moConn.Execute(sQuery);
        }


        /// <summary>
        /// A negative id is the negated PartyID of a recipient row. For example, -42 looks up
        /// PartyID 42 through the join and returns it as MessageID, with the message's own id as
        /// MessageOID, matching rows that Load returns for tblReceivedMessages. Zero and positive
        /// ids read tblMessages alone, with DisplayMask 0.
        /// </summary>
        public IListIterator GetMessageById(int plMessageID)
        {
            string sQuery = string.Empty;
            if (plMessageID < 0)
            {
                plMessageID *= -1;
                sQuery = "SELECT tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State";
                sQuery += " FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                sQuery = sQuery + " WHERE tblMsgReceipent.PartyID = " + plMessageID;
            }
            else
            {
                sQuery = "SELECT 0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State ";
                sQuery += " FROM tblMessages  ";
                sQuery = sQuery + " WHERE tblMessages.MessageId = " + plMessageID;
            }

            return this.moConn.Execute(sQuery);
        }


        #region "Load method(s)"

        /// <summary>
        /// Assembles the SELECT from the ParseFilter parts: DISTINCT and TOP first, then columns,
        /// FROM, WHERE and ORDER BY. With DISTINCT set and MaxRows 10, the head reads SELECT
        /// DISTINCT TOP 10, since DISTINCT must precede TOP. lsTop carries its own leading space
        /// for that reason.
        /// </summary>
        public IListIterator Load(string psQueryXML = "")
        {
            string lsTop = string.Empty;

            FilterInfo Filter = ParseFilter(psQueryXML);

            if (Filter.MaxRows == -1)
            {
                lsTop = "";
            }
            else
            {
                lsTop = " TOP " + Filter.MaxRows;
            }
            string sQuery = "SELECT " + Filter.Distinct + lsTop + " " + Filter.Columns + " " + Filter.FromClause + " " + Filter.FilterCondition;

            return this.moConn.Execute(sQuery);
        }


        #endregion

        #region "Delete method"

        /// <summary>
        /// A positive id deletes the whole message, because liNoofLinks stays 0. A negative id
        /// names a recipient PartyID; its message and recipient count are looked up, and the
        /// message is removed only when this is its last recipient, otherwise just that row goes.
        /// For example, PartyID 42 on a message with three recipients deletes only row 42. Returns
        /// true whenever no exception is thrown.
        /// </summary>
        public bool Delete(int plMessageID)
        {
            string sQuery = string.Empty;

            int liNoofLinks = 0;
            int liFKMessageID = 0;
            int liPartyID = 0;
            this.moConn.StartSession();
            try
            {
            if (plMessageID < 0)
            {
                plMessageID *= -1;
                liPartyID = plMessageID;
                sQuery = "SELECT FKMessageID FROM tblMsgReceipent WHERE PartyID = " + plMessageID;
                // The "0" default means an unknown PartyID yields 0, which skips the cascade and
                // falls to the delete by PartyID, where no row matches.
                liFKMessageID = Convert.ToInt32(this.moConn.ExecuteScalar(sQuery, "0"));
                sQuery = "SELECT COUNT(*) FROM tblMsgReceipent WHERE FKMessageID = " + liFKMessageID;
                liNoofLinks = Convert.ToInt32(this.moConn.ExecuteScalar(sQuery, "0"));
            }
            else
            {
                liFKMessageID = plMessageID;
            }
            // Children are deleted first, attachments then recipients, so no attachment or
            // recipient row is left holding the MessageID of a deleted message.
            if (liFKMessageID > 0 && liNoofLinks <= 1)
            {

                //Delete tblAttachments row(s)
                sQuery = "DELETE FROM tblAttachments WHERE FKMessageID = " + liFKMessageID;
                this.moConn.ExecuteNonQuery(sQuery);

                //Delete tblMsgReceipent row(s)
                sQuery = "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + liFKMessageID;
                this.moConn.ExecuteNonQuery(sQuery);

                //Delete tblMessages row(s)
                sQuery = "DELETE FROM tblMessages WHERE MessageID = " + liFKMessageID;
                this.moConn.ExecuteNonQuery(sQuery);
            }
            else
            {
                sQuery = "DELETE FROM tblMsgReceipent WHERE PartyID = " + liPartyID;
                this.moConn.ExecuteNonQuery(sQuery);
            }
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return true;
        }
        #endregion

        #region "LoadReceipent method(s)"

        /// <summary>
        /// Reads tblMsgReceipent alone and takes only FilterCondition and MaxRows from ParseFilter;
        /// the join, DISTINCT and column list it computes are not used. TOP needs no leading space
        /// here, because "SELECT " already ends in one.
        /// </summary>
        public IListIterator LoadReceipent(string psQueryXML = "")
        {
            string lsTop = string.Empty;

            FilterInfo Filter = ParseFilter(psQueryXML);

            if (Filter.MaxRows == -1)
            {
                lsTop = "";
            }
            else
            {
                lsTop = "TOP " + Filter.MaxRows;
            }

            string sQuery = "SELECT " + lsTop + " tblMsgReceipent.* FROM tblMsgReceipent ";
            sQuery = sQuery + " " + Filter.FilterCondition;
            return this.moConn.Execute(sQuery);
        }

        #endregion
        #region "SendMessage method"

        /// <summary>
        /// Closes an open outgoing message and duplicates it as an incoming one: a new tblMessages
        /// row with DIR_IN and the current time, then copies of its recipients and attachments
        /// pointing at that row. Returns true once the state update matched, and false when the
        /// message is missing, not open or not outgoing.
        /// </summary>
        public bool SendMessage(int plMessageID)
        {
            bool bReturn = false;

            int liMessageID = 0;

            string lsMessageToken = string.Empty;

            string lsDate = string.Empty;

            IListIterator oIterator = null;

            IListItem oItem = null;

            string sLinkId = string.Empty;

            this.moConn.StartSession();
            try
            {

            //Mark as sent, chk if it is already sent
            string sQuery = "UPDATE tblMessages SET State = " + STATE_CLOSE + " WHERE MessageID = " + plMessageID + " AND State = " + STATE_OPEN + " AND Direction = " + DIR_OUT;

            // A positive count means this call made the open-to-closed change. A repeated call
            // finds State already STATE_CLOSE and returns false without copying anything.
            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {

                //We should have got a lock

                lsDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now);

                //Create a message of direction 0 with the details
                sQuery = " SELECT Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State FROM tblMessages WHERE MessageId = " + plMessageID;

                // lsDate is formatted once and used both in the insert and in the lookup after the
                // loop, which finds the copy by MessageToken, this exact date string and DIR_IN.
                oIterator = this.moConn.Execute(sQuery);
                oIterator.Reset();
                while (oIterator.GetNext())
                {
                    oItem = oIterator.CurrentItem();
                    // Each source row gets a fresh id from GetNextID with -18, the argument Add
                    // uses for messages.
                    sLinkId = modGeneral.GetNextID(this.moConn, -18);

                    sQuery = " INSERT INTO tblMessages (";
                    sQuery += "MessageID,MessageDate,Direction,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State ";
                    sQuery += ") VALUES (";
                    // Values follow the INSERT column list, not the SELECT order. Text columns
                    // become NULL when empty, and MessageType, Priority and State become NULL when
                    // GetValue returns null.
                    sQuery += sLinkId + "," + lsDate + "," + DIR_IN + ",";

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("Subject"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("Subject")), true) + "',";
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("Message"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("Message")), false) + "',";
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderID"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("SenderID")), true) + "',";
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderType"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("SenderType")), true) + "',";
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderName"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("SenderName")), true) + "',";
                    }

                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("SenderEmailID"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("SenderEmailID")), true) + "',";
                    }

                    if (oItem.GetValue("MessageType") == null)
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += oItem.GetValue("MessageType") + ",";
                    }



                    if (string.IsNullOrEmpty(Convert.ToString(oItem.GetValue("MessageToken"))))
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        // The copy keeps the source MessageToken, which the lookup after the loop
                        // depends on.
                        sQuery += "'" + modGeneral.GetQuotedString(oItem.GetValue("MessageToken") + "", true) + "',";
                    }

                    // HasAttachments is unboxed with (bool), so the value read back must be a
                    // boolean.
                    sQuery += modGeneral.ConvertBoolToSQLFormat(((bool)oItem.GetValue("HasAttachments"))) + ",";

                    if (oItem.GetValue("Priority") == null)
                    {
                        sQuery += "NULL,";
                    }
                    else
                    {
                        sQuery += oItem.GetValue("Priority") + ",";
                    }

                    if (oItem.GetValue("State") == null)
                    {
                        sQuery += "NULL";
                    }
                    else
                    {
                        sQuery += oItem.GetValue("State");
                    }

                    sQuery += ")";

                    this.moConn.ExecuteNonQuery(sQuery);
                    oItem = null;
                }


                //Replicate multiple receipeints
                sQuery = " SELECT MessageToken FROM tblMessages WHERE MessageID = " + plMessageID;
                // If the second scalar returns its -1 default, no copy was found. Recipients and
                // attachments are then not copied, yet the method still returns true.
                lsMessageToken = this.moConn.ExecuteScalar(sQuery, "");

                sQuery = " SELECT MessageID FROM tblMessages WHERE MessageToken = '" + modGeneral.GetQuotedString(lsMessageToken, true) + "' AND MessageDate = " + lsDate + " AND Direction = " + DIR_IN;
                liMessageID = Convert.ToInt32(this.moConn.ExecuteScalar(sQuery, Convert.ToString(-1)));

                if (liMessageID != -1)
                {
                    sQuery = " SELECT RecepientID,RecepientType,RecepientName,RecepientEmailID FROM tblMsgReceipent WHERE FKMessageID = " + plMessageID;
                    oIterator = this.moConn.Execute(sQuery);
                    oIterator.Reset();
                    while (oIterator.GetNext())
                    {
                        oItem = oIterator.CurrentItem();
                        sLinkId = modGeneral.GetNextID(this.moConn, -25);
                        // Recipient copies get ids from GetNextID with -25 and a DisplayMask of 0,
                        // whatever the source mask was.
                        sQuery = " INSERT INTO tblMsgReceipent (PartyID,FKMessageID,RecepientID,RecepientType,RecepientName,RecepientEmailID,DisplayMask) VALUES (";
                        sQuery += sLinkId + "," + liMessageID + ",";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("RecepientID")), true) + "',";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("RecepientType")), true) + "',";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("RecepientName")), true) + "',";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("RecepientEmailID")), true) + "',";
                        sQuery += "0";
                        sQuery += ")";
                        this.moConn.ExecuteNonQuery(sQuery);
                        oItem = null;
                    }

                    // Attachments are copied row by row with ids from GetNextID with -19.
                    // AttachmentNumber is written as is, without quotes.
                    sQuery = " SELECT AttachmentNumber,MimeType,FileName,Body FROM tblAttachments WHERE FKMessageID = " + plMessageID;
                    oIterator = this.moConn.Execute(sQuery);
                    oIterator.Reset();
                    while (oIterator.GetNext())
                    {
                        oItem = oIterator.CurrentItem();
                        sLinkId = modGeneral.GetNextID(this.moConn, -19);
                        sQuery = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) VALUES (";
                        sQuery += sLinkId + "," + liMessageID + ",";
                        sQuery += oItem.GetValue("AttachmentNumber") + ",";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("MimeType")), true) + "',";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("FileName")), true) + "',";
                        sQuery += "'" + modGeneral.GetQuotedString(Convert.ToString(oItem.GetValue("Body")), false) + "'";
                        sQuery += ")";
                        this.moConn.ExecuteNonQuery(sQuery);
                        oItem = null;
                    }
                }

                bReturn = true;
            }

            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return bReturn;

        }
        #endregion
        #region "Update method"

        /// <summary>
        /// Overwrites every tblMessages column from Params 0 to 12 for the row whose MessageID
        /// equals psMessageID, compared as a quoted literal with single quotes doubled. Params[13]
        /// is DisplayMask, and Params[14], a PartyID, is read only when Direction is 0. Integers go
        /// through Convert.ToInt32, so any numeric type works, but Params[9] must be a boxed bool.
        /// Always returns true.
        /// </summary>
        public bool Update(string psMessageID, params object[] Params)
        {
            int liPartyID = 0;
            string lsSenderID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[0]), true) + "'";
            string lsSubject = Convert.ToString(Params[1]);

            if (string.IsNullOrEmpty(lsSubject))
            {
                lsSubject = "NULL";
            }
            else
            {

                lsSubject = "'" + modGeneral.GetQuotedString(lsSubject, true) + "'";
            }

            string lsMessage = Convert.ToString(Params[2]);

            if (string.IsNullOrEmpty(lsMessage))
            {
                lsMessage = "NULL";
            }
            else
            {
                lsMessage = "'" + modGeneral.GetQuotedString(lsMessage, false) + "'";
            }

            string lsSenderType = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[3]), true) + "'";
            string lsSenderName = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[4]), true) + "'";
            string lsSenderEmailID = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[5]), true) + "'";
            int liMessageType = Convert.ToInt32(Params[6]);
            string lsMessageToken = "'" + modGeneral.GetQuotedString(Convert.ToString(Params[7]), true) + "'";
            string lsDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[8]);
            int liHasAttachments = Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat((bool)Params[9]));
            int liDirection = Convert.ToInt32(Params[10]);
            int liPriority = Convert.ToInt32(Params[11]);
            int liState = Convert.ToInt32(Params[12]);
            int liDisplayMask = Convert.ToInt32(Params[13]);
            liPartyID = (liDirection == 0) ? Convert.ToInt32(Params[14]) : 0;

            string sQuery = " UPDATE tblMessages SET " +
                " SenderID = " + lsSenderID + ",Subject = " + lsSubject + ",Message = " + lsMessage + ",SenderType = " + lsSenderType + ",SenderName = " + lsSenderName + ",SenderEmailID = " + lsSenderEmailID + ",MessageType = " + liMessageType + ",MessageToken = " + lsMessageToken + ",MessageDate = " + lsDate + ",HasAttachments = " + liHasAttachments + ",Direction = " + liDirection + ",Priority = " + liPriority + ",State = " + liState + " WHERE MessageID = '" + (psMessageID ?? "").Replace("'", "''") + "'";

            this.moConn.ExecuteNonQuery(sQuery);

            // DisplayMask lives on the recipient row, so it is written only for an incoming
            // message with a positive PartyID.
            if (liPartyID > 0)
            {
                sQuery = " UPDATE tblMsgReceipent SET " +
                    " DisplayMask = " + liDisplayMask + " WHERE PartyID = " + liPartyID;
                this.moConn.ExecuteNonQuery(sQuery);
            }

            return true;
        }
        #endregion

        #region Filtering String

        /// <summary>
        /// Value-type result of ParseFilter. CreateInstance sets every string field to empty, so
        /// the later IsNullOrEmpty checks, Length checks and concatenations never meet null.
        /// MaxRows starts at 0 and is overwritten by ParseFilter.
        /// </summary>
        struct FilterInfo
        {
            public string FilterCondition;
            public int MaxRows;
            public string FromClause;
            public string Distinct;
            public string Columns;

            public static FilterInfo CreateInstance()
            {
                FilterInfo Filter = new FilterInfo();
                Filter.FilterCondition = string.Empty;
                Filter.FromClause = string.Empty;
                Filter.Distinct = string.Empty;
                Filter.Columns = string.Empty;
                return Filter;
            }
        }

        #endregion
    }
}
