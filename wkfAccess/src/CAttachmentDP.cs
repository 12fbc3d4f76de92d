using System;
using WkfHelper;

namespace wkfAccess {
	/// <summary>This class assumes responsibility of handling the database calls for the file attachment(s)</summary>
	/// <remarks>CMSAccessDP creates an instance of this type so that it can delegate this responsibility.</remarks>
	public class CAttachmentDP : IAttachmentDP, IDataSource
	{
		private IConnection moConn;

		/// <summary>Returns the supplied filter unchanged, to be appended to the query</summary>
		/// <param name="psQueryXML">The Query to filter the results for Loading</param>
		/// <returns>The parsed filter</returns>
		private string ParseFilter( string psQueryXML ) {
			return psQueryXML;
		}

		/// <summary>Insert a message attachment into the database</summary>
		/// <param name="Params">The message attachment object</param>
		/// <returns>The returned attachmentID (PK of db table) </returns>
		public int Add( params object[] Params ) {
			Int32 RetVal = 0;
			RetVal = -1;

			//Insert the message attachment as string in database
			//[tblAttachments] AUTO NUMBER All Attachments
			//[AttachmentNumber] DECIMAL int Order in which to display the attachments
			//[MimeType] VARCHAR(255) Attachment MimeType
			//[FileName] VARCHAR(255) Attachment FileName
			//[Body] LONGTEXT Attachment content

			Int32 lFKMessageID = (Int32)Params[0];

			string sBody = ( string )Params[1];
			if (string.IsNullOrEmpty(sBody)) {
				sBody = "NULL";
			} else {
				sBody = "'" + modGeneral.GetQuotedString(sBody, false) + "'";
			}

			string sFileName = (string)Params[2];
			if (string.IsNullOrEmpty(sFileName)) {
				sFileName = "NULL";
			} else {
				sFileName = "'" + modGeneral.GetQuotedString(sFileName, true) + "'";
			}

			string sMimeType = (string)Params[3];
			if (string.IsNullOrEmpty(sMimeType)) {
				sMimeType = "NULL";
			} else {
				sMimeType = "'" + modGeneral.GetQuotedString(sMimeType, true) + "'";
			}

			Int32 lSerial = (Int32)Params[4];
			moConn.StartSession();
			try {

			RetVal = Convert.ToInt32( modGeneral.GetNextID( moConn, -19 ) );

			var sSQL = " INSERT INTO tblAttachments (AttachmentID,FKMessageID,AttachmentNumber,MimeType,FileName,Body) "
				+ " VALUES ("
				+ Convert.ToString(RetVal) + ","
				+ Convert.ToString(lFKMessageID) + ","
				+ Convert.ToString(lSerial) + ","
				+ sMimeType + ","
				+ sFileName + ","
				+ sBody + ")";

			if (moConn.ExecuteNonQuery(sSQL) == 0) {
				RetVal = -1;
			}
			} finally {
				moConn.EndSession(true);
			}
			return RetVal;
		}

		public IListIterator GetAttachmentsForAMessage( Int32 piMessageID ) {
			var sSQL = "SELECT * FROM tblAttachments ";
			sSQL = sSQL + " WHERE FKMessageID = " + Convert.ToString(piMessageID);
			sSQL = sSQL + " ORDER BY tblAttachments.AttachmentNumber ASC";
			return moConn.Execute(sSQL);
		}

		/// <summary>Loads a database document</summary>
		/// <param name="psQueryXML">The filter appended to the query as its WHERE clause.</param>
		/// <returns>returns a rs result of the database query</returns>
		public IListIterator Load( string psQueryXML = "" ) {
			var sSQL = "SELECT * FROM tblAttachments ";
			sSQL = sSQL + " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL);
		}

		/// <summary>Delete the attachments of a message from the database</summary>
		/// <param name="piMessageID">The PK of the message</param>
		/// <returns>Always true</returns>
		public bool DeleteAttachmentsForAMessage(Int32 piMessageID) {
			var sSQL = "DELETE FROM tblAttachments WHERE FKMessageID = " + Convert.ToString(piMessageID);
			moConn.ExecuteNonQuery(sSQL);
			return true;
		}

		public bool Delete(Int32 piAttachmentID) {
			var sSQL = "DELETE FROM tblAttachments WHERE AttachmentID = " + Convert.ToString(piAttachmentID);
			moConn.ExecuteNonQuery(sSQL);
			return true;
		}

		public bool Update(Int32 piMessageID, Int32 plAttachmentID, params object[] Params) {
			var sSQL = "";
			int lPKID = (int)Params[0];
			string sBody = (string)Params[1];
			if (string.IsNullOrEmpty(sBody)) {
				sBody = "NULL";
			} else {
				sBody = "'" + modGeneral.GetQuotedString(sBody, false) + "'";
			}
			string sFileName = ( string )Params[2];

			if (string.IsNullOrEmpty(sFileName)) {
				sFileName = "NULL";
			} else {
				sFileName = "'" + modGeneral.GetQuotedString(sFileName, true) + "'";
			}

			string sMimeType = (string)Params[3];
			if (string.IsNullOrEmpty(sMimeType)) {
				sMimeType = "NULL";
			} else {
				sMimeType = "'" + modGeneral.GetQuotedString(sMimeType, true) + "'";
			}

			Int32 lSerial = (Int32)Params[4];

			sSQL = " UPDATE tblAttachments SET "
				+ " AttachmentNumber = " + Convert.ToString(lSerial) + ""
				+ " ,MimeType = " + sMimeType + ""
				+ " ,FileName = " + sFileName + ""
				+ " ,Body = " + sBody + ""
				+ " WHERE AttachmentID = " + Convert.ToString(plAttachmentID) + "";

			moConn.ExecuteNonQuery(sSQL);
			return true;

		}


		/// <summary>Initialise the DataSource object for MS Access</summary>
		/// <param name="poConn">The base database connection</param>
		public void Init( IConnection poConn ) {
			moConn = poConn;
		}
	}
}
