/*
 * Stores and reads message attachment rows in the tblAttachments table through the IConnection
 * handed in by Init. Init must run before any other call, because every method uses that
 * connection. Add and Update take the same five positional values (message ID, body, file name,
 * MIME type and attachment number). They turn each text value into either the SQL keyword NULL or
 * an N'...' literal and build the statement text directly. Add wraps ID allocation and the insert
 * in one connection session, so both run in one transaction; the read and delete methods issue
 * single statements.
 */
using System;
using WkfHelper;
using Renrato.Common;

namespace wkfmssql
{
    public class CAttachmentDP : IAttachmentDP, IDataSource
    {

        /// <summary>
        /// Set only by Init and null until then, so any call made before Init fails on its first
        /// use of this field.
        /// </summary>
        IConnection moConn = null;

        public int Add(params object[] Params)
        {
            int lAttachmentID = 0;

            // -1 is the failure result; GetNextID overwrites it, and it is set back to -1 if the
            // insert reports no rows.
            lAttachmentID = -1;

            //FKMessageID,Body,FileName,MimeType,AttachmentNumber
            int lMessageID = (int)Params[0];
            string sBody_ntext = (string)Params[1];
            // Null or empty text becomes the unquoted keyword NULL; other text goes through
            // modGeneral.GetQuotedString (false for the body, true for file name and MIME type)
            // and is wrapped as N'...'.
            if (string.IsNullOrEmpty(sBody_ntext))
                sBody_ntext = "NULL";
            else
                sBody_ntext = "N'" + modGeneral.GetQuotedString(sBody_ntext, false) + "'";

            string sFileName_varchar = (string)Params[2];
            if (string.IsNullOrEmpty(sFileName_varchar))
                sFileName_varchar = "NULL";
            else
                sFileName_varchar = "N'" + modGeneral.GetQuotedString(sFileName_varchar, true) + "'";

            string sMimeType_nvarchar = (string)Params[3];
            if (string.IsNullOrEmpty(sMimeType_nvarchar))
                sMimeType_nvarchar = "NULL";
            else
                sMimeType_nvarchar = "N'" + modGeneral.GetQuotedString(sMimeType_nvarchar, true) + "'";

            int lAttachmentNumber = (int)Params[4];

            // StartSession begins a transaction, so GetNextID and the INSERT share one connection;
            // EndSession(true) in finally commits, and it also runs when an exception leaves this
            // block early.
            moConn.StartSession();
            try
            {
                // The data-source enum value is negated before it is passed, and the returned
                // value is converted to int to become the new AttachmentID.
                lAttachmentID = Convert.ToInt32(modGeneral.GetNextID(moConn, -(int)DataSourceEnum.dsATTACHMENTS));


                string sSQL = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) VALUES (" +
                                lAttachmentID.ToString() + "," + lMessageID.ToString() + "," + lAttachmentNumber.ToString() + "," +
                                sMimeType_nvarchar + "," + sFileName_varchar + "," + sBody_ntext + ")";

                // A zero row count marks the insert as failed and makes Add return -1.
                if (moConn.ExecuteNonQuery(sSQL) == 0)
                    lAttachmentID = -1;

            }
            finally
            {
                moConn.EndSession(true);
            }
            return lAttachmentID;
        }

        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        /// <summary>
        /// Rows come back ordered by AttachmentNumber ascending, so callers see attachments in
        /// their numbered order.
        /// </summary>
        public IListIterator GetAttachmentsForAMessage(int MessageID)
        {
            string sql = "SELECT * FROM tblAttachments " ;
            sql = sql + " WHERE FKMessageID = "+ MessageID.ToString() ;
            sql = sql + " ORDER BY tblAttachments.AttachmentNumber ASC";
            return moConn.Execute(sql);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string sql = "SELECT * FROM tblAttachments ";
            // ParseFilter returns its argument unchanged, so psQueryXML is appended as-is after
            // the table name; the default empty string selects every row.
            sql = sql + " " + ParseFilter(psQueryXML);
            return moConn.Execute(sql);
        }

        public bool DeleteAttachmentsForAMessage(int MessageID)
        {
            string sql;
            sql = "DELETE FROM tblAttachments WHERE FKMessageID = "+ MessageID.ToString();
            moConn.ExecuteNonQuery(sql);
            // Returns true whatever the row count, including when no row matched.
            return true;
        }

        public bool Delete(int AttachmentID)
        {

            string sql;
            sql = "DELETE FROM tblAttachments WHERE AttachmentID = " + AttachmentID.ToString();
            moConn.ExecuteNonQuery(sql);
            // Returns true even when no row had this ID.
            return true;
        }

        public bool Update(int MessageID, int plAttachmentID, params object[] Params)
        {
            int lMessageID = (int)Params[0];

            string sBody_ntext = (string)Params[1];
            if (string.IsNullOrEmpty(sBody_ntext))
                sBody_ntext = "NULL";
            else
                sBody_ntext = "N'" + modGeneral.GetQuotedString(sBody_ntext, false) + "'";

            string sFileName_varchar = (string)Params[2];
            if (string.IsNullOrEmpty(sFileName_varchar))
                sFileName_varchar = "NULL";
            else
                sFileName_varchar = "N'" + modGeneral.GetQuotedString(sFileName_varchar, true) + "'";

            string sMimeType_nvarchar = (string)Params[3];
            if (string.IsNullOrEmpty(sMimeType_nvarchar))
                sMimeType_nvarchar = "NULL";
            else
                sMimeType_nvarchar = "N'" + modGeneral.GetQuotedString(sMimeType_nvarchar, true) + "'";

            int lAttachmentNumber = (int)Params[4];
            
            string sql;
            // The row is chosen by plAttachmentID alone, and the four columns use the same
            // NULL-or-N'...' encoding as Add.
            sql = " UPDATE tblAttachments SET  AttachmentNumber = " + lAttachmentNumber.ToString() + 
                " ,MimeType = " + sMimeType_nvarchar + " ,FileName = " + sFileName_varchar + " ,Body = " + sBody_ntext + 
                " WHERE AttachmentID = " + plAttachmentID.ToString();

            moConn.ExecuteNonQuery(sql);
            return true ;
        }

        #region IDataSource Members

        /// <summary>
        /// Must run before any other method on this class, because every statement goes through
        /// this connection.
        /// </summary>
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        #endregion
    }
}
