/*
 * Stores and queries workflow messages, their recipients and their attachments in SQL tables
 * through an IConnection, building each statement as a SQL string. Init must be called first,
 * since every other method uses the connection it stores. Add, AddReceipent, DeleteReceipent,
 * Delete and SendMessage run inside StartSession; they end the session with true on success, or
 * with false before rethrowing an exception. GetMessageById and Delete read a negative ID as a
 * recipient's PartyID. Load and LoadReceipent turn query XML into SQL clauses through ParseFilter,
 * which uses the attribute map cached by GetAttributes.
 */
using System;
using Renrato.Workflow.Common;
using WkfHelper;


namespace wkfmssql
{
    /// <summary>
    /// The only instance state is the connection and the lazily built attribute map, so after Init
    /// one instance can serve many calls.
    /// </summary>
    public class CMessageDP : IMessageDP, IDataSource
    {
        /// <summary>
        /// Set only by Init. Every method dereferences it, so a call made before Init fails with a
        /// NullReferenceException.
        /// </summary>
        private IConnection moConn;
        /// <summary>
        /// Stays null until GetAttributes first runs. After that, every filter parse on this
        /// instance reuses the same map.
        /// </summary>
        private CAttributes moAttributes;
        /// <summary>
        /// Clause pieces produced by ParseFilter, which Load or LoadReceipent then assemble into a
        /// SELECT.
        /// </summary>
        private struct FilterInfo
        {
            public string OrderBy;
            public string FilterCondition;
            /// <summary>
            /// Row cap copied from the query. Load and LoadReceipent treat -1 as meaning no TOP
            /// clause.
            /// </summary>
            public int MaxRows;
            public string FromClause;
            /// <summary>
            /// Holds either "DISTINCT" or an empty string. Load checks its length to choose between
            /// the nested-subquery SELECT and the plain one.
            /// </summary>
            public string Distinct;
            public string Columns;

            /// <summary>
            /// Sets every string field to String.Empty, so callers can test Length and concatenate
            /// without null checks. MaxRows stays 0 until ParseFilter copies the query's value into
            /// it.
            /// </summary>
            public static FilterInfo CreateInstance()
            {
                FilterInfo laFilterInfo = new FilterInfo();
                laFilterInfo.OrderBy = String.Empty;
                laFilterInfo.FilterCondition = String.Empty; ;
                laFilterInfo.FromClause = String.Empty;
                laFilterInfo.Distinct = String.Empty;
                laFilterInfo.Columns = String.Empty;
                return laFilterInfo;
            }
        }

        /// <summary>
        /// Appended to the numeric format string in Add, so the new ID is zero-padded to ten digits
        /// inside the generated token.
        /// </summary>
        private const string DEFAULT_COUNT_STR = "0000000000";
        /// <summary>
        /// State and direction codes written into tblMessages. SendMessage acts only on a message
        /// whose State is STATE_OPEN and whose Direction is DIR_OUT, and it stores the copy with
        /// DIR_IN.
        /// </summary>
        private const int STATE_CLOSE = 1;
        private const int STATE_OPEN = 0;
        private const int DIR_OUT = 1;
        private const int DIR_IN = 0;

        #region IMessageDP Members

        /// <summary>
        /// Only stores the connection for later calls; nothing is opened or checked here.
        /// </summary>
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Inserts a message row built from thirteen positional parameters and returns its new
        /// MessageID, or -1 when the insert reports no affected rows. Params[6], [10], [11] and
        /// [12] are unboxed with (int), so each must be a boxed Int32 or an InvalidCastException is
        /// thrown. Params[8] must be a DateTime and Params[9] a Boolean.
        /// </summary>
        public int Add(params object[] Params)
        {
            int lnID = 0;
            int lnMsgTypeID;
            int lnPriority;
            int lnState;
            int lnHasAttachments;
            int lnDirection;

            lnID = -1;

            string lsSenderID;                      // Params(0)
            string lsSubject;                       // Params(1)
            string lsMessage;                       // Params(2)
            string lsSenderType;                    // Params(3)
            string lsSenderName;                    // Params(4)
            string lsSenderEmailID;                 // Params(5)
            //lnMsgTypeID                             Params(6)
            string lsToken;                         // Params(7)
            string lsMessageDate;                   // Params(8)
            //lnHasAttachments                        Params(9)
            //lnDirection;                               Params(10)
            //lnPriority;                             Params(11)
            //lnState;                                Params(12)

            //Get Various Params
            //ID
            lsSenderID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[0])) + "'";

            //Subject
            lsSubject = Convert.ToString(Params[1]);

            // An empty subject is stored as SQL NULL rather than as an empty string.
            // Convert.ToString returns an empty string for a null parameter, so a null subject
            // also ends up here.
            if (String.IsNullOrEmpty(lsSubject))

                lsSubject = "NULL";

            else

                lsSubject = "N'" + modGeneral.GetQuotedString(lsSubject) + "'";

            //Message
            lsMessage = Convert.ToString(Params[2]);

            // Message text follows the same NULL rule, but it passes false as the second
            // GetQuotedString argument, unlike the other text fields.
            if (String.IsNullOrEmpty(lsMessage))
                lsMessage = "NULL";

            else
                lsMessage = "N'" + modGeneral.GetQuotedString(lsMessage, false) + "'";

            //Sender Type
            lsSenderType = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[3])) + "'";

            //Sender Name
            lsSenderName = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[4])) + "'";

            //Sender EmailID
            lsSenderEmailID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[5])) + "'";

            //Message type
            lnMsgTypeID = (int)Params[6];

            //Token
            lsToken = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[7])) + "'";

            //Message Date
            lsMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[8]);

            //HasAttachments
            lnHasAttachments = Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat((Boolean)Params[9]));

            //Direction
            lnDirection = (int)Params[10];

            //Priority
            lnPriority = (int)Params[11];

            //State
            lnState = (int)Params[12];

            //InSert Message in the TableWait for the ID

            moConn.StartSession();
            try
            {

            // The next ID is fetched after StartSession, inside the try block, so a failure while
            // reading it also ends the session with false.
            lnID = Convert.ToInt32(modGeneral.GetNextID(moConn, (int)enYWCounter.OT_MESSAGE));

            String lsSQL = " INSERT INTO tblMessages " +
                " (MessageID,SenderID,Subject,Message,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State) " +
                " VALUES " +
                " (" + lnID.ToString() + "," + lsSenderID + "," + lsSubject + "," + lsMessage + "," + lsSenderType + "," + lsSenderName + "," + lsSenderEmailID + "," +
                    lnMsgTypeID.ToString() + "," + lsToken + "," + lsMessageDate + "," + lnHasAttachments.ToString() + "," +
                    lnDirection.ToString() + "," + lnPriority.ToString() + "," + lnState.ToString() + ")";

            // Once the row exists, the caller's token is replaced with one built from the ID. The
            // format is "MSG:" plus the type ID plus ten zeros: ToString copies the prefix and
            // pads the number, so ID 42 with type 3 gives 'MSG:30000000042'.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                lsToken = "'" + lnID.ToString("MSG:" + lnMsgTypeID.ToString() + DEFAULT_COUNT_STR) + "'";
                lsSQL = " UPDATE tblMessages SET MessageToken = " + lsToken + " WHERE MessageID = " + lnID.ToString();
                moConn.ExecuteNonQuery(lsSQL);
            }
            else
            {
                // Zero affected rows is reported as -1 rather than as an exception, and the
                // session below still ends with true.
                lnID = -1;
            }

            }
            catch
            {
                // On any exception the session is ended with false and the same exception is
                // rethrown, so the caller gets an exception instead of an ID.
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return lnID;
        }

        /// <summary>
        /// Inserts one recipient row linked to MessageID and returns its new PartyID, or -1 if
        /// nothing was inserted. Params[0] to [3] are the text fields. Params[4] is the display
        /// mask and is unboxed with (int), so it must be a boxed Int32. MessageID is not checked
        /// against tblMessages here.
        /// </summary>
        public int AddReceipent(int MessageID, params object[] Params)
        {
            int lnID = 0;
            int lnDisplayMask;

            lnID = -1;

            string lsRecepientID;                   // Params(0)      
            string lsRecepientType;                 // Params(1)
            string lsRecepientName;                 // Params(2)         
            string lsRecepientEmailID;              // Params(3)         
            //Get Various Params
            //ID
            lsRecepientID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[0])) + "'";

            //lsRecepientType
            lsRecepientType = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[1])) + "'";

            //Recepient Name
            lsRecepientName = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[2])) + "'";

            //Recepient EmailID
            lsRecepientEmailID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[3])) + "'";

            //DisplayMask
            lnDisplayMask = (int)Params[4];

            //InSert Message in the TableWait for the ID

            moConn.StartSession();
            try
            {

            // PartyID comes from the OT_MESSAGERECEPIENT counter rather than from the message
            // counter. GetMessageById and Delete accept it in negated form.
            lnID = Convert.ToInt32(modGeneral.GetNextID(moConn, (int)enYWCounter.OT_MESSAGERECEPIENT));

            String lsSQL = " INSERT INTO tblMsgReceipent " +
                " (PartyID,RecepientID,RecepientType,RecepientName,RecepientEmailID,FKMessageID,DisplayMask) " +
                " VALUES " +
                " (" + lnID.ToString() + "," + lsRecepientID + "," + lsRecepientType + "," + lsRecepientName + "," + lsRecepientEmailID + "," +
                 MessageID.ToString() + "," + lnDisplayMask.ToString() + ")";
            // Zero affected rows turns the return value into -1; a positive count keeps the
            // counter value.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
            {
                lnID = -1;
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return lnID;
        }

        /// <summary>
        /// Builds, once per instance, a map from each query attribute name to a table and a data
        /// type. ParseFilter takes EntityAlias and SchemaName from these entries to write its WHERE
        /// and ORDER BY text and to decide whether a join is needed.
        /// </summary>
        private CAttributes GetAttributes()
        {
            if (moAttributes == null)
            {
                moAttributes = new CAttributes();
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

                moAttributes.Add("tblMsgReceipent", "PartyID", "PartyID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblMsgReceipent", "RecepientID", "RecepientID", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientType", "RecepientType", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientName", "RecepientName", EnumQueryDataType.dtText);
                moAttributes.Add("tblMsgReceipent", "RecepientEmailID", "RecepientEmailID", EnumQueryDataType.dtText);
                // These data types reach CConditionToStringBuilder through the attribute
                // collection that ParseFilter passes to it.
                moAttributes.Add("tblMsgReceipent", "FKMessageID", "FKMessageID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblMsgReceipent", "DisplayMask", "DisplayMask", EnumQueryDataType.dtBitMask);
            }
            return moAttributes;
        }

        /// <summary>
        /// Parses query XML and returns the WHERE, ORDER BY, FROM, DISTINCT and column-list pieces.
        /// The join with tblMsgReceipent is chosen when any top-level condition, any condition
        /// inside a condition expression, or any sort attribute belongs to an entity other than the
        /// query's EntityName. Only the condition cases also set DISTINCT.
        /// </summary>
        private FilterInfo ParseFilter(string psQueryXML)
        {
            FilterInfo laFilterInfo = FilterInfo.CreateInstance();

            string lsOrderBy = string.Empty;
            string lsFilterCondition = string.Empty;
            CAttribute loAttributeDef = null;

            CQuery loQuery = new CQuery();
            loQuery.FromXML(psQueryXML);

            CAttributes laAttributes = GetAttributes();

            // Parse the criteria
            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder oBuilder = new CConditionToStringBuilder();
                // The builder turns the criteria and the attribute map into condition text. A
                // blank result adds no WHERE keyword, so criteria with no conditions produce no
                // filter.
                lsFilterCondition = oBuilder.ToStringHashCode(loQuery.Criteria, laAttributes);

                if (lsFilterCondition.Trim().Length != 0)
                {
                    lsFilterCondition = " WHERE " + lsFilterCondition;
                }
            }

            // Parse the order details
            if (loQuery.OrderBy.Count > 0)
            {
                lsOrderBy = "";

                // Each sort term is appended with a leading comma as alias.column followed by ASC
                // or DESC. Any sort order other than soAscending produces DESC.
                foreach (COrderExpression loOrderExpression in loQuery.OrderBy)
                {
                    loAttributeDef = laAttributes.Item(loOrderExpression.AttributeName);

                    if (loOrderExpression.SortOrder == EnumSortOrder.soAscending)
                    {
                        lsOrderBy = lsOrderBy + "," + loAttributeDef.EntityAlias + "." + loAttributeDef.SchemaName + " ASC";
                    }
                    else
                    {
                        lsOrderBy = lsOrderBy + "," + loAttributeDef.EntityAlias + "." + loAttributeDef.SchemaName + " DESC";
                    }

                    loAttributeDef = null;
                }

                // The first comma is stripped before ORDER BY is added. For example, sorting by
                // a.A descending and then b.B ascending builds ',a.A DESC,b.B ASC', which becomes
                // ' ORDER BY  a.A DESC,b.B ASC'.
                if (lsOrderBy.Trim().Length != 0)
                {
                    lsOrderBy = " " + lsOrderBy.TrimStart(',');
                    lsOrderBy = " ORDER BY " + lsOrderBy;
                }
            }

            // Build the FROM clause
            if (string.IsNullOrEmpty(laFilterInfo.FromClause))
            {
                // Entity names are compared case-insensitively through ToLower. The first
                // top-level condition whose attribute belongs to another entity switches to the
                // message-recipient join and sets DISTINCT, because the join returns a message
                // once for each matching recipient row.
                if (loQuery.Criteria != null)
                foreach (CCondition loCondition in loQuery.Criteria.Conditions)
                {
                    if (laAttributes.Item(loCondition.AttributeName).EntityAlias.ToLower() != loQuery.EntityName.ToLower())
                    {
                        laFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                        laFilterInfo.Distinct = "DISTINCT";
                        break;
                    }
                }

                // Nested condition expressions are checked the same way, but only when no
                // top-level condition has already forced the join. The inner break leaves the
                // current expression, and the FromClause test then leaves the remaining ones.
                if (string.IsNullOrEmpty(laFilterInfo.FromClause) && loQuery.Criteria != null)
                {
                    foreach (CConditionExpression poCondExp in loQuery.Criteria.ConditionExpressions)
                    {
                        foreach (CCondition loCondition in poCondExp.Conditions)
                        {
                            if (laAttributes.Item(loCondition.AttributeName).EntityAlias.ToLower() != loQuery.EntityName.ToLower())
                            {
                                laFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                                laFilterInfo.Distinct = "DISTINCT";
                                break;
                            }
                        }
                        if (laFilterInfo.FromClause.Length != 0)
                        {
                            break;

                        }
                    }
                }

                // A sort on another entity's attribute also forces the join, but without DISTINCT,
                // so Load then uses the plain single SELECT.
                if (string.IsNullOrEmpty(laFilterInfo.FromClause))
                {
                    foreach (COrderExpression loOrderExpression in loQuery.OrderBy)
                    {
                        if (laAttributes.Item(loOrderExpression.AttributeName).EntityAlias.ToLower() != loQuery.EntityName.ToLower())
                        {
                            laFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                            break;
                        }
                    }
                }
            }

            // The received-messages entity selects recipient columns: PartyID is returned as
            // MessageID, the message's own ID as MessageOID, plus the recipient's DisplayMask. It
            // always uses the join and clears DISTINCT, so Load never nests the query for this
            // entity.
            if (loQuery.EntityName == "tblReceivedMessages")
            {
                laFilterInfo.Columns = "tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID,tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";
                if (string.IsNullOrEmpty(laFilterInfo.FromClause))
                {
                    laFilterInfo.FromClause = "FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                }
                laFilterInfo.Distinct = "";
            }
            else
            {
                // Other entities return a constant 0 as DisplayMask and the message ID as both
                // MessageID and MessageOID, so their rows have the same column set as the received
                // view.
                laFilterInfo.Columns = "0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID,tblMessages.Subject,tblMessages.Message,tblMessages.SenderID,tblMessages.SenderType,tblMessages.SenderName,tblMessages.SenderEmailID,tblMessages.MessageType,tblMessages.MessageToken,tblMessages.MessageDate,tblMessages.HasAttachments,tblMessages.Direction,tblMessages.Priority,tblMessages.State";

                if (string.IsNullOrEmpty(laFilterInfo.FromClause))
                {
                    laFilterInfo.FromClause = "FROM tblMessages ";
                }
            }

            // Assign other values

            laFilterInfo.FilterCondition = lsFilterCondition;
            laFilterInfo.OrderBy = lsOrderBy;
            // MaxRows is copied without any check. For Load and LoadReceipent, -1 means no limit,
            // and any other value, zero included, becomes a TOP clause.
            laFilterInfo.MaxRows = loQuery.MaxRows;

            return laFilterInfo;
        }

        /// <summary>
        /// Removes every recipient row of the message whose RecepientName matches, so duplicates
        /// with the same name are all deleted. It returns true whenever no exception occurs, even
        /// if no row matched.
        /// </summary>
        public bool DeleteReceipent(int MessageID, string RecepientName)
        {

            moConn.StartSession();
            try
            {
            // Delete Reciepent
            String lsSQL = "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + MessageID.ToString() +
                " AND RecepientName = N'" + modGeneral.GetQuotedString(RecepientName) + "'";

            moConn.ExecuteNonQuery(lsSQL);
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
        /// Returns every column of the message's recipient rows, with no ORDER BY.
        /// </summary>
        public IListIterator GetReceipentsForAMessage(int MessageID)
        {
            string lsSQL = "SELECT tblMsgReceipent.* FROM tblMsgReceipent ";
            lsSQL += " WHERE FKMessageID = " + MessageID.ToString();
            return moConn.Execute(lsSQL);
        }


        /// <summary>
        /// Chooses the row by sign. A negative argument is a recipient PartyID: -17 reads the
        /// tblMsgReceipent row with PartyID 17 joined to its message, returning PartyID as
        /// MessageID and the real ID as MessageOID. Zero or a positive value reads tblMessages
        /// directly, with DisplayMask 0. Both column lists match the ones ParseFilter builds.
        /// </summary>
        public IListIterator GetMessageById(int plMessageID)
        {
            string lsSQL = string.Empty;

            if (plMessageID < 0)
            {
                plMessageID = plMessageID * -1;

                lsSQL = "SELECT tblMsgReceipent.DisplayMask AS DisplayMask,tblMsgReceipent.PartyID AS MessageID, tblMessages.MessageID AS MessageOID,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State";
                lsSQL += " FROM tblMessages INNER JOIN tblMsgReceipent ON tblMessages.MessageId = tblMsgReceipent.FKMessageId";
                lsSQL = lsSQL + " WHERE tblMsgReceipent.PartyID = " + plMessageID.ToString();
            }
            else
            {
                lsSQL = "SELECT 0 AS DisplayMask,tblMessages.MessageID AS MessageID, tblMessages.MessageID AS MessageOID,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,MessageDate,HasAttachments,Direction,Priority,State ";
                lsSQL += " FROM tblMessages  ";
                lsSQL = lsSQL + " WHERE tblMessages.MessageId = " + plMessageID.ToString();
            }


            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Runs a message query built by ParseFilter. The default empty string is handed unchanged
        /// to CQuery.FromXML.
        /// </summary>
        public IListIterator Load(string psQueryXML = "")
        {
            string lsTopClause = string.Empty;
            string lsFinalSelect = string.Empty;
            string lsFinalOrderBy = string.Empty;

            FilterInfo laFilterInfo = ParseFilter(psQueryXML);

            // -1 drops the TOP clause; any other value is written in, so MaxRows 50 gives ' TOP
            // 50'.
            if (laFilterInfo.MaxRows == -1)
            {
                lsTopClause = "";
            }
            else
            {
                lsTopClause = " TOP " + laFilterInfo.MaxRows.ToString();
            }

            // With DISTINCT set, the filter runs in a subquery that yields each matching MessageID
            // once. The outer query joins those IDs back to tblMessages to apply TOP and ORDER BY,
            // so duplicates from the join do not count toward the row limit. Only non-received
            // entities reach this branch, so the column list refers to tblMessages alone.
            if (laFilterInfo.Distinct.Length != 0)
            {
                lsFinalOrderBy = laFilterInfo.OrderBy;
                lsFinalSelect = "SELECT " + lsTopClause + " " + laFilterInfo.Columns + " FROM tblMessages INNER JOIN (SELECT " + laFilterInfo.Distinct
                    + " tblMessages.MessageID " + laFilterInfo.FromClause + " " + laFilterInfo.FilterCondition
                    + ") AS MsgObj ON MsgObj.MessageID = tblMessages.MessageID " + lsFinalOrderBy;
            }
            else
            {
                // Plain path: the column list, the FROM clause (single table or join), WHERE and
                // ORDER BY all go into one statement.
                lsFinalSelect = "SELECT " + lsTopClause + " " + laFilterInfo.Columns + " " + laFilterInfo.FromClause + " "
                    + laFilterInfo.FilterCondition + " " + laFilterInfo.OrderBy;
            }
            return moConn.Execute(lsFinalSelect);
        }


        /// <summary>
        /// Deletes by sign. A positive ID removes the message along with its attachments and
        /// recipients. A negative ID names a recipient PartyID: if that message has at most one
        /// recipient, the whole message goes, otherwise only that recipient row does. For example,
        /// -17 on a message with three recipients removes only PartyID 17. Zero takes the
        /// full-delete branch with message ID 0. The method returns true whenever no exception
        /// occurs.
        /// </summary>
        public bool Delete(int plMessageID)
        {
            string lsSQL = string.Empty;
            int lnRecepientCount = 0;
            int lnPartyID = 0;
            int lnMessageID = 0;

            moConn.StartSession();
            try
            {

            if (plMessageID < 0)
            {
                lnPartyID = plMessageID * -1;
                lsSQL = "SELECT FKMessageID FROM tblMsgReceipent WHERE PartyID = " + lnPartyID.ToString();
                // The recipient's owning message is looked up first, and its recipient count then
                // decides between deleting one row and deleting the whole message.
                lnMessageID = Convert.ToInt32(moConn.ExecuteScalar(lsSQL, "0"));

                lsSQL = "SELECT COUNT(*) FROM tblMsgReceipent WHERE FKMessageID = " + lnMessageID.ToString();
                lnRecepientCount = Convert.ToInt32(moConn.ExecuteScalar(lsSQL, "0"));
            }
            else
            {
                lnMessageID = plMessageID;
            }

            // For a positive ID the count stays 0 and the first test already holds. Rows keyed by
            // FKMessageID, in tblAttachments and then tblMsgReceipent, are deleted before the
            // tblMessages row itself.
            if (plMessageID > 0 || lnRecepientCount <= 1)
            {
                // Delete Attachments
                lsSQL = "DELETE FROM tblAttachments WHERE FKMessageID = " + lnMessageID.ToString();
                moConn.ExecuteNonQuery(lsSQL);

                // Delete Reciepent
                lsSQL = "DELETE FROM tblMsgReceipent WHERE FKMessageID = " + lnMessageID.ToString();
                moConn.ExecuteNonQuery(lsSQL);

                //Delete Message
                lsSQL = "DELETE FROM tblMessages WHERE MessageID = " + lnMessageID.ToString();
                moConn.ExecuteNonQuery(lsSQL);
            }
            else
            {
                // Other recipients remain, so only this PartyID's row is removed and the message
                // is kept for them.
                lsSQL = "DELETE FROM tblMsgReceipent WHERE PartyID = " + lnPartyID.ToString();
                moConn.ExecuteNonQuery(lsSQL);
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
        /// Queries recipient rows directly, using only the WHERE text and the row cap from
        /// ParseFilter. The FROM, column and ORDER BY pieces are ignored, so the criteria text is
        /// applied to tblMsgReceipent alone.
        /// </summary>
        public IListIterator LoadReceipent(string psQueryXML = "")
        {
            string lsTopClause = string.Empty;

            FilterInfo laFilterInfo = ParseFilter(psQueryXML);

            if (laFilterInfo.MaxRows == -1)
            {
                lsTopClause = "";
            }
            else
            {
                lsTopClause = "TOP " + laFilterInfo.MaxRows.ToString();
            }

            string lsSelect = "SELECT " + lsTopClause + " tblMsgReceipent.* FROM tblMsgReceipent ";
            lsSelect = lsSelect + " " + laFilterInfo.FilterCondition;

            return moConn.Execute(lsSelect);

        }


        /// <summary>
        /// Delivers an outgoing message by copying it as an incoming one. If the conditional UPDATE
        /// changes no row, nothing is copied and false is returned. Otherwise a new tblMessages row
        /// is inserted with a new ID, the current time and DIR_IN. That copy is then found again by
        /// token, date and direction, and its recipients and attachments are copied under the new
        /// ID.
        /// </summary>
        public bool SendMessage(int plMessageID)
        {
            bool result = false;

            int lnNewMessageID = 0;
            string lsNewToken = string.Empty;
            string lsMessageDate = string.Empty;
            string lsNewMessageID;

            string lsSQL;
            IListIterator loRes = null;
            IListItem loResItem = null;

            moConn.StartSession();
            try
            {

            // The State and Direction tests make the call do nothing for a message that is already
            // closed or not outgoing, so calling it twice copies the message only once.
            lsSQL = "UPDATE tblMessages SET State = " + STATE_CLOSE.ToString() + " WHERE MessageID = " + plMessageID.ToString()
                + " AND State = " + STATE_OPEN.ToString() + " AND Direction = " + DIR_OUT.ToString();

            if ((moConn.ExecuteNonQuery(lsSQL)) > 0)
            {
                // The same timestamp is used for the insert and for the later lookup, so the copy
                // can be found by its exact MessageDate.
                lsMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now);

                // This read comes after the close, so the copied State is STATE_CLOSE (1) rather
                // than the original 0.
                lsSQL = " SELECT Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State " +
                 "FROM tblMessages WHERE MessageId = " + plMessageID.ToString();

                loRes = moConn.Execute(lsSQL);
                loRes.Reset();

                while (loRes.GetNext())
                {
                    loResItem = loRes.CurrentItem();

                    lsNewMessageID = modGeneral.GetNextID(moConn, (int)enYWCounter.OT_MESSAGE);

                    lsSQL = " INSERT INTO tblMessages (";
                    lsSQL += "MessageID,MessageDate,Direction,Subject,Message,SenderID,SenderType,SenderName,SenderEmailID,MessageType,MessageToken,HasAttachments,Priority,State ";
                    lsSQL += ") VALUES (";
                    // The copy gets the new ID, the shared timestamp and DIR_IN. The remaining
                    // values are appended in column-list order, each followed by a comma except
                    // State.
                    lsSQL += lsNewMessageID + "," + lsMessageDate + "," + DIR_IN.ToString() + ",";
                    // Subject
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("Subject"))))
                    {
                        lsSQL += "NULL,";

                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("Subject"))) + "',";
                    }

                    // Message
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("Message"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("Message")), false) + "',";
                    }
                    // SenderID
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("SenderID"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("SenderID"))) + "',";
                    }
                    // SenderType
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("SenderType"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("SenderType"))) + "',";
                    }

                    // SenderName
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("SenderName"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("SenderName"))) + "',";
                    }

                    // SenderEmailID
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("SenderEmailID"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("SenderEmailID"))) + "',";
                    }

                    // MessageType
                    if (loResItem.GetValue("MessageType") == null)
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        // Numeric columns are written through ToString without quotes.
                        lsSQL += loResItem.GetValue("MessageType").ToString() + ",";
                    }

                    // MessageToken
                    if (string.IsNullOrEmpty(Convert.ToString(loResItem.GetValue("MessageToken"))))
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("MessageToken"))) + "',";
                    }

                    // HasAttachments
                    lsSQL = lsSQL + modGeneral.ConvertBoolToSQLFormat(Convert.ToBoolean(loResItem.GetValue("HasAttachments"))) + ",";

                    // Priority
                    if (loResItem.GetValue("Priority") == null)
                    {
                        lsSQL += "NULL,";
                    }
                    else
                    {
                        lsSQL += loResItem.GetValue("Priority").ToString() + ",";
                    }

                    if (loResItem.GetValue("State") == null)
                    {
                        lsSQL += "NULL";
                    }
                    else
                    {
                        lsSQL += loResItem.GetValue("State").ToString();
                    }
                    lsSQL += ")";
                    moConn.ExecuteNonQuery(lsSQL);
                    loResItem = null;
                }
                // Get Token for the new Message
                lsSQL = " SELECT MessageToken FROM tblMessages WHERE MessageID = " + plMessageID.ToString();
                // The copy keeps the original MessageToken, so that token together with the shared
                // timestamp and DIR_IN identifies the new row.
                lsNewToken = moConn.ExecuteScalar(lsSQL, "");

                lsSQL = " SELECT MessageID FROM tblMessages WHERE MessageToken = N'" + modGeneral.GetQuotedString(lsNewToken) + "' AND MessageDate = "
                    + lsMessageDate + " AND Direction = " + DIR_IN.ToString();

                // The code below looks for the -1 string passed here. When the lookup yields -1,
                // recipients and attachments are not copied, but the close stands and the method
                // still returns true.
                lnNewMessageID = Convert.ToInt32(moConn.ExecuteScalar(lsSQL, (-1).ToString()));

                if (lnNewMessageID != -1)
                {

                    //for Recepients
                    lsSQL = " SELECT RecepientID,RecepientType,RecepientName,RecepientEmailID FROM tblMsgReceipent WHERE FKMessageID = " + plMessageID.ToString();
                    loRes = moConn.Execute(lsSQL);
                    loRes.Reset();

                    while (loRes.GetNext())
                    {
                        loResItem = loRes.CurrentItem();

                        lsNewMessageID = modGeneral.GetNextID(moConn, (int)enYWCounter.OT_MESSAGERECEPIENT);
                        // Each recipient gets a new PartyID from the recipient counter, points at
                        // the copy, and has its DisplayMask set to 0.
                        lsSQL = " INSERT INTO tblMsgReceipent (PartyID,FKMessageID,RecepientID,RecepientType,RecepientName,RecepientEmailID,dISPLAYmASK) VALUES (";
                        lsSQL += lsNewMessageID + "," + lnNewMessageID.ToString() + ",";

                        //RecepientID
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("RecepientID"))) + "',";

                        //RecepientType
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("RecepientType"))) + "',";

                        //RecepientName
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("RecepientName"))) + "',";

                        //RecepientEmailID
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("RecepientEmailID"))) + "',";

                        //DisplayMask = 0
                        lsSQL = lsSQL + "0";

                        lsSQL += ")";
                        moConn.ExecuteNonQuery(lsSQL);
                        loResItem = null;
                    }



                    lsSQL = " SELECT AttachmentNumber,MimeType,FileName,Body FROM tblAttachments WHERE FKMessageID = " + plMessageID.ToString();
                    loRes = moConn.Execute(lsSQL);
                    loRes.Reset();

                    while (loRes.GetNext())
                    {
                        loResItem = loRes.CurrentItem();

                        // Attachments get new IDs from the attachment counter. A null MimeType,
                        // FileName or Body becomes an empty string, and Body uses the false form
                        // of GetQuotedString, as message text does.
                        lsNewMessageID = modGeneral.GetNextID(moConn, (int)enYWCounter.OT_ATTACHMENT);
                        lsSQL = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) VALUES (";
                        lsSQL += lsNewMessageID + "," + lnNewMessageID.ToString() + ",";

                        // Attachment Number
                        lsSQL = lsSQL + loResItem.GetValue("AttachmentNumber").ToString() + ",";

                        //MimeType
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(System.Convert.ToString(loResItem.GetValue("MimeType")) ?? "") + "',";

                        //FileName
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(Convert.ToString(loResItem.GetValue("FileName")) ?? "") + "',";

                        //Body
                        lsSQL = lsSQL + "N'" + modGeneral.GetQuotedString(System.Convert.ToString(loResItem.GetValue("Body")) ?? "", false) + "'";

                        lsSQL += ")";
                        moConn.ExecuteNonQuery(lsSQL);
                        loResItem = null;
                    }
                }

                // true means the close took place, even when the lookup for the copy found no row.
                result = true;
            }

            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return result;
        }

        /// <summary>
        /// Overwrites every column of the message named by the string MessageID from positional
        /// parameters, and for incoming messages also sets the recipient's DisplayMask. Unlike Add,
        /// numeric values go through Convert.ToInt32 and Params[9] through Convert.ToBoolean, so
        /// any convertible type is accepted. Params needs at least 14 entries, plus a 15th when
        /// Params[10] equals DIR_IN. No session is started, and the method returns true whenever no
        /// exception occurs.
        /// </summary>
        public bool Update(String MessageID, params object[] Params)
        {
            int lnRecepientPartyID;


            string lsSenderID;          //Params(0)-null
            string lsSubject;           //Params(1)-null
            string lsMessage;           //Params(2)-null
            string lsSenderType;        //Params(3)-m
            string lsSenderName;        //Params(4)-m
            string lsSenderEmailID;     //Params(5)-m      
            //lnMsgTypeID             Params(6)-m                    
            string lsToken;             //Params(7)-m
            string lsMessageDate;       //Params(8)-nc  
            //lnHasAttachments            Params(9)-m                         
            //lnDirection;                Params(10)-nc
            //lnPriority;                 Params(11)-nc
            //lnState;                    Params(12)-nc                                                       
            //lnRecepientDisplayMask;     Params(13)-
            //lnRecepientPartyID;         Params(14)-


            lsSenderID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[0])) + "'";

            lsSubject = Convert.ToString(Params[1]);
            if (String.IsNullOrEmpty(lsSubject))
                lsSubject = "NULL";
            else
                lsSubject = "N'" + modGeneral.GetQuotedString(lsSubject) + "'";

            lsMessage = Convert.ToString(Params[2]);

            if (String.IsNullOrEmpty(lsMessage))
                lsMessage = "NULL";
            else
                lsMessage = "N'" + modGeneral.GetQuotedString(lsMessage, false) + "'";

            lsSenderType = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[3])) + "'";

            lsSenderName = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[4])) + "'";

            lsSenderEmailID = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[5])) + "'";

            int lnMsgTypeID = (int)Params[6];

            lsToken = "N'" + modGeneral.GetQuotedString(Convert.ToString(Params[7])) + "'";

            lsMessageDate = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[8]);

            int lnHasAttachments = Convert.ToInt32(modGeneral.ConvertBoolToSQLFormat(Convert.ToBoolean(Params[9])));

            int lnDirection = Convert.ToInt32(Params[10]);

            int lnPriority = Convert.ToInt32(Params[11]);

            int lnState = Convert.ToInt32(Params[12]);

            int lnRecepientDisplayMask = Convert.ToInt32(Params[13]);

            // Only incoming messages carry a recipient PartyID. Outgoing ones use 0, which skips
            // the DisplayMask update below.
            if (lnDirection == DIR_IN)
            {
                lnRecepientPartyID = Convert.ToInt32(Params[14]);
            }
            else
            {
                lnRecepientPartyID = 0;
            }

            // The ID is matched as a quoted N'...' literal with its single quotes doubled, rather
            // than spliced in as a number as in the other methods.
            string lsSQL = " UPDATE tblMessages SET " +
                " SenderID = " + lsSenderID + ",Subject = " + lsSubject + ",Message = " + lsMessage +
                ",SenderType = " + lsSenderType + ",SenderName = " + lsSenderName + ",SenderEmailID = " + lsSenderEmailID +
                ",MessageType = " + lnMsgTypeID.ToString() + ",MessageToken = " + lsToken + ",MessageDate = " + lsMessageDate +
                ",HasAttachments = " + lnHasAttachments.ToString() + ",Direction = " + lnDirection.ToString()
                + ",Priority = " + lnPriority.ToString() + ",State = " + lnState.ToString() + " WHERE MessageID = N'" + (MessageID ?? "").Replace("'", "''") + "'";

            moConn.ExecuteNonQuery(lsSQL);

            // A PartyID of zero or less leaves tblMsgReceipent unchanged, so an incoming message
            // whose Params[14] is 0 updates only the message row.
            if (lnRecepientPartyID > 0)
            {
                lsSQL = " UPDATE tblMsgReceipent SET  DisplayMask = " + lnRecepientDisplayMask.ToString() + " WHERE PartyID = " + lnRecepientPartyID.ToString();
                moConn.ExecuteNonQuery(lsSQL);
            }

            return true;

        }

        #endregion
    }
}
