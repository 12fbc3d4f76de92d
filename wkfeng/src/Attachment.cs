/*
 * Represents one message attachment that tracks unsaved changes and writes itself through a data
 * handler. The public properties and the explicit wkflib.IAttachment members read and write the
 * same fields, and every text setter marks the object dirty. Deserialize either takes just the
 * parent message id or fills every field from a loaded list item and clears the flag. Serialize
 * adds a record only while the object is still new.
 */
using System;
using System.Data;
using WkfHelper;

namespace wkfeng
{
	public class Attachment:wkflib.IAttachment,ISerializable
	{

		
		IWkfDataHandler moDataHandler;
		/// <summary>
		/// Set by each text setter and cleared by ResetDirty; Serialize returns at once while this
		/// is false.
		/// </summary>
		private bool mbIsDirty;
		private wkfEditModeEnum meEditMode;
		
		private int mlAttachmentId;
		private int mlMessageId;
		private int mlAttachmentNumber;
		
		void ResetDirty()
		{
			mbIsDirty = false;
		}

		private string msBody = string.Empty;
		private string msFileName = string.Empty;
		private string msMimeType = string.Empty;
		public Attachment()
		{
			meEditMode = wkfEditModeEnum.emNew;
		}

		#region IAttachment Members

		public string Body
		{
			get
			{
				return msBody;
			}
			set
			{
				msBody = value;
				mbIsDirty = true;
			}
		}

		public string FileName
		{
			get
			{
				return msFileName;
			}
			set
			{
				msFileName = value;
				mbIsDirty = true;
			}
		}
		public int ID
		{
			get
			{
				return mlAttachmentId;
			}
		}
		public int MessageID
		{
			get
			{
				return mlMessageId;
			}
		}
		public string MimeType
		{
			get
			{
				return msMimeType;
			}
			set
			{
				msMimeType = value;
				mbIsDirty = true;
			}
		}

		public bool IsDirty
		{
			get
			{
				return ((ISerializable)this).IsDirty;
			}
		}
        
		#endregion

    

		public int ListPosition
		{
			get
			{
				return mlAttachmentNumber;
			}
			set
			{
				mlAttachmentNumber = value;
			}
		}

		#region IAttachment Members

		string wkflib.IAttachment.Body
		{
			get
			{
				return msBody;
			}
			set
			{
				msBody = value;
				mbIsDirty = true;
			}
		}

		string wkflib.IAttachment.FileName
		{
			get
			{
				return msFileName;
			}
			set
			{
				msFileName = value;
				mbIsDirty = true;
			}
		}

		int wkflib.IAttachment.ID
		{
			get
			{
				return mlAttachmentId;
			}
		}

		int wkflib.IAttachment.MessageId
		{
			get
			{
				return mlMessageId;
			}
		}

		string wkflib.IAttachment.MimeType
		{
			get
			{
				return msMimeType;
			}
			set
			{
				msMimeType = value;
				mbIsDirty = true;
			}
		}

		bool wkflib.IAttachment.IsDirty
		{
			get
			{
				return ((ISerializable)this).IsDirty;
			}
		}
    
		#endregion

		#region ISerializable Members

		bool WkfHelper.ISerializable.IsDirty
		{
			get
			{
				return mbIsDirty;
			}
		}

		/// <summary>
		/// A CLoadParentInfo argument sets only the owning message id and leaves the dirty flag and
		/// edit mode unchanged. Arguments of any other type than the two tested here are ignored.
		/// </summary>
		void WkfHelper.ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			
			CLoadFromDataset oArg = null;
			CLoadParentInfo oParentArg = null;
			IListItem oItem = null;

			if (poArgument is CLoadParentInfo)
			{
				oParentArg = (CLoadParentInfo)poArgument;
				mlMessageId = Convert.ToInt32(oParentArg.Parent);
				oParentArg = null;
				return;
			}
			if (poArgument is CLoadFromDataset)
			{

				oArg = (CLoadFromDataset)poArgument;
				oItem = oArg.ListItem;
				// The (int) casts need boxed integers in these columns and throw on null or
				// DBNull. Appending string.Empty turns a null text value into an empty string.
				mlAttachmentId = (int)oItem.GetValue("AttachmentID");
				msBody = oItem.GetValue("Body") + string.Empty;
				msFileName = oItem.GetValue("FileName") + string.Empty;
				mlMessageId = (int)oItem.GetValue("FKMessageID");
				msMimeType = oItem.GetValue("MimeType") + string.Empty;
				mlAttachmentNumber = (int)oItem.GetValue("AttachmentNumber");
				meEditMode = oArg.EditMode;
				oArg = null;
				moDataHandler= poProvider;
				// Values just loaded from the store are not unsaved changes, so the flag is
				// cleared.
				this.ResetDirty();
			}
		}

		void WkfHelper.ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			if(!((ISerializable)this).IsDirty)
				return ;
			WkfHelper.IAttachmentDP oAttachmentSource =  (WkfHelper.IAttachmentDP)poProvider.GetDataSource(WkfHelper.DataSourceEnum.deAttachment);
			
			if(meEditMode == wkfEditModeEnum.emNew)
			{
				// Add receives the message id, body, file name, mime type and position in that
				// order, and returns the new AttachmentID. The message id must already have been
				// set through Deserialize.
				mlAttachmentId = oAttachmentSource.Add(new object[]{mlMessageId,
																msBody,
																msFileName,
																msMimeType,
																mlAttachmentNumber});
				// Switching to emEdit stops a later Serialize from adding the same attachment
				// again.
				meEditMode = wkfEditModeEnum.emEdit;
			}
			oAttachmentSource = null;
			if(pbResetDirtyFlag)
				ResetDirty();
		}

		#endregion
	}
}
