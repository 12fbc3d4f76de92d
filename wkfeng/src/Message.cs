/*
 * Represents one workflow message: sender fields, body, state, direction, priority and a bit-flag
 * status, exposed both publicly and through the wkflib.IMessage and WkfHelper.ISerializable
 * interfaces. Edit mode gates changes: each setter and add or remove call returns silently in
 * emReadOnly, and each accepted change marks the message dirty. Attachments and recipients load
 * lazily on first access, using the data handler that Deserialize stores; for a new message they
 * start as empty collections. Serialize writes a dirty, valid message through the message
 * provider, then saves its attachments and recipients under the message's ID.
 */
using System;
using Renrato.Common;
using wkflib;
using WkfHelper;

namespace wkfeng
{
    public class Message : wkflib.IMessage, WkfHelper.ISerializable
	{
		#region Local Variables

		private string msSenderId		= string.Empty;
		private string msSenderType		= string.Empty;
		private string msSenderName		= string.Empty;
		private string msSenderEmailId	= string.Empty;
		private string msSubject		= string.Empty;
        private string msMessage		= string.Empty;
        private string msMessageToken = string.Empty;
        private DateTime mtMessageDate = DateTime.FromOADate(0);
        /// <summary>
        /// Starts as Final, but the constructor sets Draft and Deserialize replaces it with the
        /// stored state.
        /// </summary>
        private EnumMessageState meState = EnumMessageState.Final;

		/// <summary>
		/// Ten zero-digit placeholders, appended to the custom numeric format that builds the
		/// message token in Serialize.
		/// </summary>
		private const string DEFAULT_COUNT_STR = "0000000000";
		/// <summary>
		/// The OID is used to load children and to pick the row to update, while the ID is what the
		/// provider returns from Add. After the first save of a new message, both hold the same
		/// value.
		/// </summary>
		private int mlMessageOID;
        private int mlMessageId;
		private bool mbHasAttachments;
        private int mlMessageType;

        private Attachments	moAttachments = null;
		/// <summary>
		/// Becomes true on the first lazy load, because LoadAttachments always returns true. Later
		/// reads then reuse moAttachments instead of reloading.
		/// </summary>
		private bool mbAttachmentsLoadedFromCache = false;

		private Recipients	moRecipients;
		private bool mbRecipientLoadedFromCache = false;

		/// <summary>
		/// Only Deserialize sets this field. A message built by the constructor keeps null here,
		/// which the emNew early returns in the loaders rely on.
		/// </summary>
		private WkfHelper.IWkfDataHandler moDataHandler = null;
		private bool mbIsDirty = false;
		private bool mbStateChanged = false;
        private wkfEditModeEnum meEditMode;


		private EnumMsgPriority mePriority;
		private EnumMsgDirection meDirection;
		/// <summary>
		/// Holds wkfMsgStatus bit flags that SetStatus and ResetStatus combine. It is read from and
		/// written to the DisplayMask value.
		/// </summary>
		private int meStatus;

		#endregion

		#region Constructor

		/// <summary>
		/// A fresh message is new, a draft, outgoing and dated now. Its OID and ID stay -1 until
		/// the first save assigns them.
		/// </summary>
		public Message()
		{
			mlMessageOID			 = -1;
			mlMessageId				 = -1;
			meEditMode			     = wkfEditModeEnum.emNew;
			meState					 = EnumMessageState.Draft;
			mtMessageDate			 = System.DateTime.Now;
			meDirection				 = EnumMsgDirection.Outbox;
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Always replaces moRecipients with a new collection and returns true. In emNew mode it
		/// stops there, since nothing is stored and no data handler exists. Otherwise it asks the
		/// message provider for this message's recipients and deserializes that list into the
		/// collection.
		/// </summary>
		private bool LoadRecipients(int plMessageID)
		{
			moRecipients = new Recipients();

			if(meEditMode == wkfEditModeEnum.emNew)
				return true;
		
			IMessageDP loProvider = (IMessageDP)moDataHandler.GetDataSource(DataSourceEnum.eMessage);
			CLoadFromList loArg = new CLoadFromList();
			loArg.List = loProvider.GetReceipentsForAMessage(plMessageID);
			((ISerializable)moRecipients).Deserialize(moDataHandler, loArg);
			return true;
		}

		/// <summary>
		/// Works like LoadRecipients, but also refreshes mbHasAttachments, so the flag follows the
		/// number of attachments actually loaded.
		/// </summary>
		private bool LoadAttachments(int plMessageID)
		{
			moAttachments = null;
			moAttachments = new Attachments();

			if(meEditMode == wkfEditModeEnum.emNew)
				return true;

			IAttachmentDP loProvider = (IAttachmentDP)moDataHandler.GetDataSource(DataSourceEnum.eAttachment);
			CLoadFromList loArg = new CLoadFromList();
			loArg.List = loProvider.GetAttachmentsForAMessage(plMessageID);
			((ISerializable)moAttachments).Deserialize(moDataHandler, loArg);
			mbHasAttachments = (moAttachments.Count > 0) ? true : false;
			return true;
		}
		#endregion

		#region Public Members

		public WkfMessageState MessageState
		{
			get
			{
				return (WkfMessageState)this.meState;
			}
		}

		public Attachments Attachments
		{
			get
			{
				if(!mbAttachmentsLoadedFromCache)
					mbAttachmentsLoadedFromCache = LoadAttachments(mlMessageOID);

				return moAttachments;
			}
		}
		/// <summary>
		/// Counts the loaded collection instead of reading mbHasAttachments, so the first call
		/// triggers the lazy attachment load.
		/// </summary>
		public bool HasAttachments
		{
			get
			{
				if(this.Attachments.Count > 0)
					return true;
				else
					return false;
			}
		}
		public bool IsDirty
		{
			get{return mbIsDirty;}
		}

		public wkfEditModeEnum EditMode
		{
			get{return meEditMode;}
		}


		public WkfMsgDirection Direction
		{
			get
			{
				return (WkfMsgDirection) meDirection;
			}
			set
			{
				// As with every setter here, a write in read-only mode is dropped without error
				// and leaves the dirty flag unchanged.
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				meDirection = (EnumMsgDirection) value;
				mbIsDirty = true;
			}
		}
		public WkfMsgPriority Priority
		{
			get
			{
				return (WkfMsgPriority)mePriority;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				mePriority = (EnumMsgPriority) value;
				mbIsDirty = true;
			}
		}
        public string MessageBody
		{
			get
			{
				return msMessage;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				msMessage = value;
				mbIsDirty = true;
			}
		}
        public int MessageID
        {
            get
            {
                return mlMessageId;
            }
        }
        public string MessageToken
		{
			get
			{
				return msMessageToken;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				msMessageToken = value;
				mbIsDirty = true;
			}
		}
        public int MessageType
		{
			get
			{
				return mlMessageType;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				mlMessageType = value;
				mbIsDirty = true;
			}
		}

        public wkflib.IReceipents Recipients
		{
			get
			{		
				if(!mbRecipientLoadedFromCache)
					mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

				return moRecipients;
			}
		}
        public System.DateTime MessageDate

		{
			get
			{
				return mtMessageDate;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				mtMessageDate = value;
				mbIsDirty = true;
			}
		}

        public string SenderEmailId
		{
			get
			{
				return msSenderEmailId;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				// Sender fields are trimmed on write, so "  ops " is stored as "ops". A null value
				// throws NullReferenceException from Trim.
				msSenderEmailId = value.Trim();
				mbIsDirty = true;
			}
		}

        public string SenderId
		{
			get
			{
				return msSenderId;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				msSenderId = value.Trim();
				mbIsDirty = true;
			}
		}
        public string SenderName
		{
			get
			{
				return msSenderName;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				msSenderName = value.Trim();
				mbIsDirty = true;
			}
		}
        public string SenderType
		{
			get
			{
				return msSenderType;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				msSenderType = value.Trim();
				mbIsDirty = true;
			}
		}

        public WkfMessageState State
		{
			get
			{
				return (WkfMessageState) meState;
			}
		}
        public string Subject
		{
			get
			{
				return msSubject;
			}
			set
			{
				if(meEditMode == wkfEditModeEnum.emReadOnly)
					return;

				// Subject and body are stored untrimmed, unlike the sender fields.
				msSubject = value;
				mbIsDirty = true;
			}
		}
        public int Status
		{
			get
			{
				return meStatus;
			}
		}
 
        /// <summary>
        /// Asks modPolicy for the state that results from moving from the current state to
        /// peNewState, and stores the returned value rather than peNewState. INVALID_STATE leaves
        /// the state unchanged and raises ERR_INVALID_STATE_CHANGE; false is returned if RaiseError
        /// returns. This method does not check edit mode.
        /// </summary>
        public bool ChangeState(WkfMessageState peNewState)
		{
			int liStatus = modPolicy.EnforceMessageStateChangePolicy((int)meState, (int)peNewState);
            
			if(liStatus != modPolicy.INVALID_STATE)
			{
				meState = (EnumMessageState)liStatus;
				mbStateChanged = true;
				mbIsDirty = true;
			}
			else
			{
				Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_INVALID_STATE_CHANGE, "Message:ChangeState");
				return false;
			}
			return true;
		}

		/// <summary>
		/// ORs the flag into meStatus, so existing bits stay set: status 0b0101 with flag 0b0010
		/// becomes 0b0111. Setting a bit that is already set changes nothing but still marks the
		/// message dirty.
		/// </summary>
		public void SetStatus(wkfMsgStatus peStatus)
		{
			meStatus |= (int)peStatus;
			mbIsDirty = true;
		}
		public void ResetStatus(wkfMsgStatus peStatus)
		{
			// Clears the bits only when all of them are set, so the XOR works as a clear. Status
			// 0b0111 with flag 0b0011 becomes 0b0100, while 0b0101 with 0b0011 stays as it is. The
			// dirty flag is set either way.
			if((meStatus & (int)peStatus) == (int)peStatus)
			{
				meStatus ^= (int)peStatus;
			}
			mbIsDirty = true;
		}
		/// <summary>
		/// Called only from Serialize. Requires a non-empty sender ID, type and name. Outgoing
		/// messages also need at least one recipient, so the recipients are loaded first to count
		/// stored ones; inbox messages skip this check. On failure it raises the matching error and
		/// returns false if RaiseError returns.
		/// </summary>
		private bool Validate()
		{
			if(msSenderId == "" || msSenderType == "" || msSenderName == "")
			{
				Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.SENDER_NOT_SPECIFIED, "Message: Validate Function");
				return false;
			}

			if(meDirection == EnumMsgDirection.Outbox)
			{
				if(!mbRecipientLoadedFromCache)
					mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

				if(moRecipients.Count == 0)
				{
					Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.RECEPIENT_NOT_SPECIFIED, "Message: Validate Function");
					return false;
					
				}
			}
			return true;
		}

		/// <summary>
		/// Clears both flags together. It runs after a load and, when requested, after a save.
		/// </summary>
		private void ResetDirty()
		{
			mbIsDirty = false;
			mbStateChanged = false;
		}

		#endregion

		#region wkflib.IMessage Members

        /// <summary>
        /// Performs the same lazy load as the public Attachments property, but returns the
        /// interface type.
        /// </summary>
        IAttachments wkflib.IMessage.Attachments
        {
            get
            {
                if (!mbAttachmentsLoadedFromCache)
                    mbAttachmentsLoadedFromCache = LoadAttachments(mlMessageOID);

                return moAttachments;
            }
        }

        EnumMsgDirection wkflib.IMessage.Direction
        {
            get
            {
                return (EnumMsgDirection)meDirection;
            }
            set
            {
                // Routes through the public setter so the read-only check and dirty marking apply.
                // The cast converts by numeric value, so both direction enums must use the same
                // numbers.
                this.Direction = (WkfMsgDirection)value;
            }
        }

        bool wkflib.IMessage.HasAttachments
        {
            get
            {
                return this.HasAttachments;
            }
        }

        bool wkflib.IMessage.IsDirty
        {
            get
            {
                return mbIsDirty;
            }
        }

        string wkflib.IMessage.MessageBody
        {
            get
            {
                return msMessage;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msMessage = value;
                mbIsDirty = true;
            }
        }

        int wkflib.IMessage.MessageId
        {
            get
            {
                return mlMessageId;
            }
        }

        string wkflib.IMessage.MessageToken
        {
            get
            {
                return msMessageToken;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msMessageToken = value;
                mbIsDirty = true;
            }
        }

        int wkflib.IMessage.MessageType
        {
            get
            {
                return mlMessageType;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                mlMessageType = value;
                mbIsDirty = true;
            }
        }

        wkflib.EnumMsgPriority wkflib.IMessage.Priority
        {
            get
            {
                return mePriority;
            }
            set
            {
                // Also delegates to the public setter, so the same read-only check and dirty
                // marking apply.
                this.Priority = (WkfMsgPriority)value;
            }
        }

        /// <summary>
        /// Spelled differently from Recipients, but performs the same lazy load and returns the
        /// same collection.
        /// </summary>
        public wkflib.IReceipents Receipents
        {
            get
            {
                if (!mbRecipientLoadedFromCache)
                    mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

                return moRecipients;
            }
        }

        System.DateTime wkflib.IMessage.MessageDate
        {
            get
            {
                return mtMessageDate;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                mtMessageDate = value;
                mbIsDirty = true;
            }
        }

        string wkflib.IMessage.SenderEmailId
        {
            get
            {
                return msSenderEmailId;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msSenderEmailId = value.Trim();
                mbIsDirty = true;
            }
        }

        string wkflib.IMessage.SenderId
        {
            get
            {
                return msSenderId;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msSenderId = value.Trim();
                mbIsDirty = true;
            }
        }

        string wkflib.IMessage.SenderName
        {
            get
            {
                return msSenderName;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msSenderName = value.Trim();
                mbIsDirty = true;
            }
        }

        string wkflib.IMessage.SenderType
        {
            get
            {
                return msSenderType;
               
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msSenderType = value.Trim();
                mbIsDirty = true;
            }
        }

        EnumMessageState wkflib.IMessage.State
        {
            get
            {
                return meState;
            }
        }

        int wkflib.IMessage.Status
        {
            get
            {
                return meStatus;
            }
        }

        string wkflib.IMessage.Subject
        {
            get
            {
                return msSubject;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    return;

                msSubject = value;
                mbIsDirty = true;
            }
        }

        void wkflib.IMessage.AddAttachment(string psMimeType, string psPath, string psBody)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            // Loads stored attachments before adding. Without this, a later first read would run
            // LoadAttachments, which replaces moAttachments and would drop the new entry.
            if (!mbAttachmentsLoadedFromCache)
                mbAttachmentsLoadedFromCache = LoadAttachments(mlMessageOID);

            IAttachment loAttach = new Attachment();
            loAttach.MimeType = psMimeType;
            loAttach.FileName = psPath;
            loAttach.Body = psBody;
            moAttachments.Add((Attachment)loAttach);
            mbHasAttachments = true;
            mbIsDirty = true;
        }

        void wkflib.IMessage.AddReceipents(string psRecipientID, string psRecipientType, string psRecipientName, string psRecipientEmailID)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            // A name made only of whitespace is ignored, while a null or empty name passes this
            // check.
            if (!string.IsNullOrEmpty(psRecipientName))
            {
                if (psRecipientName.Trim().Length == 0)
                    return;
            }

            // Loads stored recipients first, for the same reason as AddAttachment and so that the
            // duplicate check sees them.
            if (!mbRecipientLoadedFromCache)
                mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

            // A name for which Exist reports true is skipped without marking the message dirty.
            if (!moRecipients.Exist(psRecipientName))
            {
                CResource oResource = new CResource();
                oResource.ResourceEmailID = psRecipientEmailID;
                oResource.ResourceID = psRecipientID;
                oResource.ResourceName = psRecipientName;
                oResource.ResourceType = psRecipientType;
                moRecipients.Add(oResource);
                mbIsDirty = true;
            }
        }

        void wkflib.IMessage.RemoveAttachment(int piIndex)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            if (!mbAttachmentsLoadedFromCache)
                mbAttachmentsLoadedFromCache = LoadAttachments(mlMessageOID);

            // Removal first forces the lazy load, so the index or key refers to the stored list.
            // The has-attachments flag is then recomputed from what remains.
            moAttachments.Remove(piIndex);
            mbHasAttachments = (moAttachments.Count > 0) ? true : false;
            mbIsDirty = true;
        }

        void wkflib.IMessage.RemoveAttachment(string psIndex)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            if (!mbAttachmentsLoadedFromCache)
                mbAttachmentsLoadedFromCache = LoadAttachments(mlMessageOID);

            moAttachments.Remove(psIndex);
            mbHasAttachments = (moAttachments.Count > 0) ? true : false;
            mbIsDirty = true;
        }

        void wkflib.IMessage.RemoveReceipent(int piIndex)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            if (!mbRecipientLoadedFromCache)
                mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

            moRecipients.Remove(piIndex);
            mbIsDirty = true;
        }

        void wkflib.IMessage.RemoveReceipent(string psIndex)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;

            if (!mbRecipientLoadedFromCache)
                mbRecipientLoadedFromCache = LoadRecipients(mlMessageOID);

            moRecipients.Remove(psIndex);
            mbIsDirty = true;
        }

        /// <summary>
        /// Both status calls forward by cast to the public methods, so wkflib.EnumMsgStatus values
        /// must equal the wkfMsgStatus bit values.
        /// </summary>
        void wkflib.IMessage.ResetStatus(wkflib.EnumMsgStatus peStatus)
        {
            this.ResetStatus((wkfMsgStatus)peStatus);
        }

        void wkflib.IMessage.SetStatus(wkflib.EnumMsgStatus peStatus)
        {
            this.SetStatus((wkfMsgStatus)peStatus);
        }

        #endregion

        #region WkfHelper.ISerializable Members

        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return mbIsDirty;
            }
        }

        void WkfHelper.ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            // Only a CLoadFromDataset argument is handled. Any other argument leaves the message
            // untouched, including its data handler.
            if (poArgument is CLoadFromDataset)
            {
                IListItem loListItem = ((CLoadFromDataset)poArgument).ListItem;

                // Fields are written directly rather than through the setters, so no trimming or
                // read-only check applies. The (int) and (DateTime) casts require those exact
                // boxed types and throw InvalidCastException otherwise. A null text value becomes
                // an empty string.
                mlMessageOID = (int)loListItem.GetValue("MessageOID");
                mlMessageId = (int)loListItem.GetValue("MessageID");
                bool blHasAttachments = false;
                // Accepts both boolean text and integer text. "True" parses directly, while "1"
                // fails TryParse and goes through Int32.Parse to give true; "0" gives false.
                mbHasAttachments = Boolean.TryParse(loListItem.GetValue("HasAttachments").ToString(), out blHasAttachments) ? blHasAttachments : Convert.ToBoolean(Int32.Parse(loListItem.GetValue("HasAttachments").ToString()));

                msMessage		= loListItem.GetValue("Message") == null ? "" : loListItem.GetValue("Message").ToString();
                msSubject		= loListItem.GetValue("Subject") == null ? "" : loListItem.GetValue("Subject").ToString();
                msSenderId		= loListItem.GetValue("SenderId") == null ? "" : loListItem.GetValue("SenderId").ToString();
                msSenderType	= loListItem.GetValue("SenderType") == null ? "" : loListItem.GetValue("SenderType").ToString();
                msSenderName	= loListItem.GetValue("SenderName") == null ? "" : loListItem.GetValue("SenderName").ToString();
                msSenderEmailId = loListItem.GetValue("SenderEmailId") == null ? "" : loListItem.GetValue("SenderEmailId").ToString();

                mlMessageType	= (int)loListItem.GetValue("MessageType");
                msMessageToken	= loListItem.GetValue("MessageToken") == null ? "" : loListItem.GetValue("MessageToken").ToString();
                mtMessageDate	= ((DateTime)(loListItem.GetValue("MessageDate")));

                meDirection		= (EnumMsgDirection)((int)loListItem.GetValue("Direction"));
                mePriority		= (EnumMsgPriority)((int)loListItem.GetValue("Priority"));
                meState			= (EnumMessageState)((int)loListItem.GetValue("State"));
                meStatus		= (int)loListItem.GetValue("DisplayMask");
                
                // Edit mode comes from the stored state alone: a Final message becomes read-only,
                // and any other state is editable.
                if (meState == wkflib.EnumMessageState.Final)
                    meEditMode = wkfEditModeEnum.emReadOnly;
                else
                    meEditMode = wkfEditModeEnum.emEdit;

                moDataHandler = poProvider;
                // Clears the flags so that loading itself does not count as a change to save.
                ResetDirty();
            }
        }

        void WkfHelper.ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            // A clean message returns at once without saving its attachments or recipients. This
            // is why the add and remove calls mark the message itself dirty.
            if (!((WkfHelper.ISerializable)this).IsDirty)
                return;

            if (Validate())
            {
                IMessageDP loProvider = (IMessageDP)poProvider.GetDataSource(DataSourceEnum.eMessage);
                CLoadParentInfo loParentInfo = new CLoadParentInfo();

                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    // Add returns the new message ID, which this object then also uses as its OID.
                    mlMessageId = loProvider.Add(   msSenderId,
                                                    msSubject,
                                                    msMessage,
                                                    msSenderType,
                                                    msSenderName,
                                                    msSenderEmailId,
                                                    mlMessageType,
                                                    msMessageToken,
                                                    mtMessageDate,
                                                    mbHasAttachments,
                                                    meDirection,
                                                    mePriority,
                                                    meState,
                                                    meStatus);

                    // Builds the token with a custom numeric format. The letters, colon and type
                    // digits are copied as written, and the ten zeros pad the ID: type 3 and ID 42
                    // give "MSG:30000000042". The provider received the earlier token in Add, so
                    // this one stays in memory until a later update.
                    msMessageToken = mlMessageId.ToString("MSG:" + mlMessageType.ToString() + DEFAULT_COUNT_STR);
                    mlMessageOID = mlMessageId;
                    loParentInfo.Parent = mlMessageId.ToString();

                    // Reading the property creates the attachment collection if it was never
                    // loaded. Because the mode is still emNew, no provider query happens. The
                    // collection receives the new parent ID and then saves itself.
                    Attachments loAttachments = this.Attachments;
                    ((WkfHelper.ISerializable)loAttachments).Deserialize(poProvider, loParentInfo);
                    ((WkfHelper.ISerializable)loAttachments).Serialize(poProvider, pbResetDirtyFlag);

                    WkfHelper.ISerializable loRecipients = (WkfHelper.ISerializable)this.Recipients;
                    loRecipients.Deserialize(poProvider, loParentInfo);
                    loRecipients.Serialize(poProvider, pbResetDirtyFlag);
                    // The mode leaves emNew only after the children are saved, so a second save
                    // updates rather than adding again. A Final message becomes read-only instead.
                    meEditMode = wkfEditModeEnum.emEdit;

                    if (meState == wkflib.EnumMessageState.Final)
                        meEditMode = wkfEditModeEnum.emReadOnly;
                }
                else
                {
                    //Update the RECEIVERID when the DIRECTION is INBOX
                    if (this.meDirection == EnumMsgDirection.Inbox)
                        loProvider.Update(mlMessageOID.ToString(), msSenderId, msSubject,
                                        msMessage, msSenderType, msSenderName,
                                        msSenderEmailId, mlMessageType,
                                        msMessageToken, mtMessageDate, mbHasAttachments,
                                        meDirection, mePriority, meState, meStatus, mlMessageId);
                    //Update the RECEIVERID when the DIRECTION is OUTBOX
                    else
                        loProvider.Update(mlMessageOID.ToString(), msSenderId, msSubject,
                                        msMessage, msSenderType, msSenderName,
                                        msSenderEmailId, mlMessageType,
                                        msMessageToken, mtMessageDate, mbHasAttachments,
                                        meDirection, mePriority, meState, meStatus, 0);

                    // Children of an existing message are saved under its OID rather than its ID.
                    loParentInfo.Parent = mlMessageOID.ToString();

                    Attachments loAttachments = this.Attachments;
                    ((WkfHelper.ISerializable)loAttachments).Deserialize(poProvider, loParentInfo);
                    ((WkfHelper.ISerializable)loAttachments).Serialize(poProvider, pbResetDirtyFlag);

                    WkfHelper.ISerializable loRecipients = (WkfHelper.ISerializable)this.Recipients;
                    loRecipients.Deserialize(poProvider, loParentInfo);
                    loRecipients.Serialize(poProvider, pbResetDirtyFlag);
                }
            }
            // Runs whenever the message was dirty, whether or not Validate passed.
            if (pbResetDirtyFlag)
                ResetDirty();
        }

        #endregion
    }
}
