/*
 * Stores and reads message attachments in the tblAttachments table by building SQL text and
 * passing it to the connection given to Init, so Init must run before any other method. The Delete
 * methods and Update return true after issuing their statement, whether or not a row matched. Add
 * and Update share one positional parameter layout: message ID, body, file name, MIME type and
 * attachment number. Add wraps ID allocation and the insert in one connection session, so both run
 * on the same connection and transaction.
 */
using System;

namespace wkfmysql
{

   public class CAttachmentDP : WkfHelper.IAttachmentDP, IDataSource
   {

      /// <summary>
      /// Connection set by Init; every statement in this class is run through it.
      /// </summary>
      private WkfHelper.IConnection moConn;

      public void Init(WkfHelper.IConnection poConn)
      {
         this.moConn = poConn;
      }

      public bool DeleteAttachmentsForAMessage(int piMessageID)
      {
         // Removes every attachment row of the message at once; the affected row count is
         // discarded, so true comes back even when the message had no attachments.
         System.String sSQL = "DELETE FROM tblAttachments WHERE FKMessageID = " + piMessageID;
         this.moConn.ExecuteNonQuery(sSQL);
         return true;
      }

      public bool Delete(int piAttachmentID)
      {
         System.String sSQL = "DELETE FROM tblAttachments WHERE AttachmentID = " + piAttachmentID;
         this.moConn.ExecuteNonQuery(sSQL);
         return true;
      }

      public WkfHelper.IListIterator GetAttachmentsForAMessage(int MessageID)
      {
         System.String sSQL = "SELECT * FROM tblAttachments ";
         sSQL = sSQL + " WHERE FKMessageID = " + MessageID;
         // Rows come back ordered by AttachmentNumber, so callers iterate attachments in their
         // numbered order.
         sSQL = sSQL + " ORDER BY tblAttachments.AttachmentNumber ASC";
         return this.moConn.Execute(sSQL);
      }

      // Load - by XMLQuery
      public WkfHelper.IListIterator Load(System.String psQueryXML = "")
      {
         System.String sSQL = "SELECT * FROM tblAttachments ";
         // ParseFilter returns its argument unchanged, so the caller's text is placed straight
         // after the table name; with the empty default the statement selects every row.
         sSQL = sSQL + " " + this.ParseFilter(psQueryXML);
         return this.moConn.Execute(sSQL);
      }


      // Add - without XMLQuery
      public System.Int32 Add(params System.Object[] poParams)
      {
         System.Int32 iAttachmentID = 0;
         iAttachmentID = -1;
         // Positional layout: [0] boxed Int32 message ID, [1] body, [2] file name and [3] MIME
         // type as strings, and [4] boxed Int32 attachment number; a value of another type makes
         // the cast throw.
         System.Int32 iMessageID = ((System.Int32)(poParams[0]));
         System.String oBodyDataBlock = ((System.String)(poParams[1]));
         // Null or empty strings become the SQL literal NULL; other values are wrapped in single
         // quotes after GetQuotedString, which gets false for the body and true for the other two
         // text columns.
         if (System.String.IsNullOrEmpty(oBodyDataBlock))
         {
            oBodyDataBlock = "NULL";
         }
         else
         {
            oBodyDataBlock = "'" + modGeneral.GetQuotedString(oBodyDataBlock, false) + "'";
         }
         System.String sFileName = ((System.String)(poParams[2]));
         if (System.String.IsNullOrEmpty(sFileName))
         {
            sFileName = "NULL";
         }
         else
         {
            sFileName = "'" + modGeneral.GetQuotedString(sFileName, true) + "'";
         }
         System.String sMimeType = ((System.String)(poParams[3]));
         if (System.String.IsNullOrEmpty(sMimeType))
         {
            sMimeType = "NULL";
         }
         else
         {
            sMimeType = "'" + modGeneral.GetQuotedString(sMimeType, true) + "'";
         }
         System.Int32 iAttachmentNo = ((System.Int32)(poParams[4]));
         // The session keeps GetNextID and the INSERT on one connection and transaction;
         // EndSession sits in finally so the session count is released even if the insert throws.
         this.moConn.StartSession();
         try
         {
            iAttachmentID = Int32.Parse(modGeneral.GetNextID(this.moConn, EnumLongIDIndexes.lngAttachmentId));
            System.String sSQL = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) VALUES (" + iAttachmentID + "," + iMessageID + "," + iAttachmentNo + "," + sMimeType + "," + sFileName + "," + oBodyDataBlock + ")";
            // When the insert affects no row, -1 is returned instead of the allocated ID.
            if (this.moConn.ExecuteNonQuery(sSQL) == 0)
            {
               iAttachmentID = -1;
            }
         }
         finally
         {
            this.moConn.EndSession(true);
         }
         return iAttachmentID;
      }

      // Update - without XMLQuery
      public System.Boolean Update(System.Int32 MessageID, System.Int32 plAttachmentID, params System.Object[] poParams)
      {
         System.Int32 iMessageID = ((System.Int32)(poParams[0]));
         System.String oBodyDataBlock = ((System.String)(poParams[1]));
         if (System.String.IsNullOrEmpty(oBodyDataBlock))
         {
            oBodyDataBlock = "NULL";
         }
         else
         {
            oBodyDataBlock = "'" + modGeneral.GetQuotedString(oBodyDataBlock, false) + "'";
         }
         System.String sFileName = ((System.String)(poParams[2]));
         if (System.String.IsNullOrEmpty(sFileName))
         {
            sFileName = "NULL";
         }
         else
         {
            sFileName = "'" + modGeneral.GetQuotedString(sFileName, true) + "'";
         }
         System.String sMimeType = ((System.String)(poParams[3]));
         if (System.String.IsNullOrEmpty(sMimeType))
         {
            sMimeType = "NULL";
         }
         else
         {
            sMimeType = "'" + modGeneral.GetQuotedString(sMimeType, true) + "'";
         }
         System.Int32 iAttachmentNo = ((System.Int32)(poParams[4]));
         // Only the number, MIME type, file name and body columns are set, on the row picked by
         // plAttachmentID.
         System.String sSQL = " UPDATE tblAttachments SET  AttachmentNumber = " + iAttachmentNo + " ,MimeType = " + sMimeType + " ,FileName = " + sFileName + " ,Body = " + oBodyDataBlock + " WHERE AttachmentID = " + plAttachmentID;
         this.moConn.ExecuteNonQuery(sSQL);
         return true;
      }

      private System.String ParseFilter(System.String psQueryXML)
      {
         return psQueryXML;
      }
   }
}
