/*
 * Service that stores, loads, sends and deletes workflow messages, and can also mail a message
 * over SMTP. Start must run first: it keeps the service manager and takes the data handler from
 * the DataProviderService. Each message method then asks that handler for the message data source.
 * Loaded rows become Message and Messages objects through Deserialize with a load argument, and
 * saving goes through Serialize on the message itself. SendEmail reads the SMTP settings from the
 * ConfigurationService and hands a CSendMail object the recipients, attachments, sender and body.
 */
namespace wkfeng
{
    using System;
    using System.Runtime.CompilerServices;
    using nordeVel;
    using wkflib;
    using WkfHelper;

    /// <summary>
    /// CNotificationService
    /// </summary>
    public class CNotificationService : IService, INotification
    {
        private const string NOTIFICATION_SERVICE = "NotificationService";
        private IWkfDataHandler moDataHandler;
        private EnumServiceState meState;
        private IServiceManager moSrvMgr;

        public bool DeleteMessageById(int plMessageID)
        {
            IMessageDP oMsgDP = (IMessageDP)moDataHandler.GetDataSource(DataSourceEnum.dsMessage);
            return oMsgDP.Delete(plMessageID);
        }

        public IMessage GetMessageById(int plMessageID)
        {
            IMessage oMessage = null;
            IMessageDP oMsgDP = (IMessageDP)moDataHandler.GetDataSource(DataSourceEnum.dsMessage);
            IListIterator oMsgIterator = oMsgDP.GetMessageById(plMessageID);
            // No rows gives null; otherwise only the first row is used, and the message is loaded
            // read-only.
            if (oMsgIterator.Count() > 0)
            {
                // should be only one
                oMsgIterator.Reset();
                // Reset followed by GetNext puts the iterator on the first row, so CurrentItem
                // returns that row.
                oMsgIterator.GetNext();

                CLoadFromDataset oLoadArg = new CLoadFromDataset();
                oLoadArg.ListItem = oMsgIterator.CurrentItem();
                oLoadArg.EditMode = wkfEditModeEnum.emReadOnly;

                Message oStdMessage = new Message();
                ((ISerializable)oStdMessage).Deserialize(moDataHandler, oLoadArg);
                oMessage = oStdMessage;
            }
            return oMessage;
        }

        public IMessages GetMessages(string psFilterXML)
        {
            IMessageDP oMsgDP = (IMessageDP)moDataHandler.GetDataSource(DataSourceEnum.dsMessage);
            CLoadFromList oLoadArg = new CLoadFromList();
            // The filter XML is passed to the data source unchanged.
            oLoadArg.List = oMsgDP.Load(psFilterXML);

            Messages oMessages = new Messages();
            ((ISerializable)oMessages).Deserialize(moDataHandler, oLoadArg);
            return oMessages;
        }

        public IMessage NewMessage()
        {
            return new Message();
        }

        public int SaveMessage(IMessage poMessage)
        {
            // A null or empty token is replaced by a new GUID before saving; the id is read back
            // after Serialize runs with the dirty flag reset.
            if (string.IsNullOrEmpty(poMessage.MessageToken))
            {
                poMessage.MessageToken = modGeneral.GetGUID();
            }
            ((ISerializable)poMessage).Serialize(moDataHandler, true);
            return poMessage.MessageId;
        }

        public bool SendEmail(IMessage poMessage)
        {
            // Without the configuration service, nothing is sent and false is returned.
            IConfigurationHandler oCfgSvr = (IConfigurationHandler)moSrvMgr.GetService("ConfigurationService");

            if (oCfgSvr != null)
            {
                string SmtpServer = oCfgSvr.GetSettings("Smtp", "ServerName", "");
                // A missing port setting falls back to "25"; a non-numeric value makes
                // Convert.ToInt32 throw.
                int SmtpPort = Convert.ToInt32(oCfgSvr.GetSettings("Smtp", "ServerPort", "25"));
                string SmtpUserName = oCfgSvr.GetSettings("Smtp", "UserName", "");
                string SmtpPassword = oCfgSvr.GetSettings("Smtp", "Password", "");
                CSendMail SendMail = new CSendMail();
                foreach (IResource ResourceVar in poMessage.Receipents)
                {
                    // Resources with an empty address are skipped. Each kept address is added
                    // after a comma, and the TrimStart below removes the leading comma, so ",a,b"
                    // becomes "a,b".
                    if (ResourceVar.ResourceEmailID.Length > 0)
                        SendMail.Recipients = SendMail.Recipients + "," + ResourceVar.ResourceEmailID;

                }
                foreach (IAttachment Attachment in poMessage.Attachments)
                {
                    CAttachment sendAttachment = new nordeVel.CAttachment();
                    sendAttachment.MimeType = Attachment.MimeType;
                    sendAttachment.Body = Attachment.Body;
                    sendAttachment.FileName = Attachment.FileName;
                    // The body text is encoded as UTF-8 to fill the stream, alongside the same
                    // text in Body.
                    sendAttachment.Stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Attachment.Body));
                    SendMail.Attachments.Add(sendAttachment);
                }
                if (SendMail.Recipients.Length > 0)
                    SendMail.Recipients = SendMail.Recipients.TrimStart(',');
                SendMail.Sender = poMessage.SenderName + "<" + poMessage.SenderEmailId + ">";
                SendMail.Subject = poMessage.Subject;
                // When bit 0x2 of MessageType is set, the body goes out as HTML; otherwise it goes
                // as plain text.
                if ((poMessage.MessageType & 0x2) == 0x2)
                    SendMail.MessageHtml = poMessage.MessageBody;
                else
                    SendMail.Message = poMessage.MessageBody;

                // Send is reached only when at least one recipient has an address; otherwise the
                // method returns false.
                if (SendMail.Recipients.Length > 0)
                {
                    SendMail.Send(SmtpServer, SmtpPort, SmtpUserName, SmtpPassword);
                    return true;
                }
            }
            return false;
        }

        public bool SendMessage(int plMessageID)
        {
            IMessageDP oMsgDP = (IMessageDP)moDataHandler.GetDataSource(DataSourceEnum.dsMessage);
            return oMsgDP.SendMessage(plMessageID);
        }

        string IService.ServiceName
        {
            get
            {
                return NOTIFICATION_SERVICE;
            }
        }

        EnumServiceState IService.State
        {
            get
            {
                return meState;
            }
        }

        bool IService.Start(IServiceManager pServiceManager)
        {
            moSrvMgr = pServiceManager;
            SetDBConnection();
            meState = EnumServiceState.essRunning;
            return true;
        }

        bool IService.Stop()
        {
            // The data handler is kept, so the message methods can still reach the data source
            // after Stop.
            moSrvMgr = null;
            meState = EnumServiceState.essStopped;
            return true;
        }

        private void SetDBConnection()
        {
            if (moDataHandler != null)
                moDataHandler = null;
            // The cast requires the registered service to be a CDataProviderService whose provider
            // implements IWkfDataHandler; an unmounted provider leaves the handler null.
            CDataProviderService oSvr = (CDataProviderService)(moSrvMgr.GetService("DataProviderService"));
            moDataHandler = (IWkfDataHandler)(oSvr.DataProvider);
        }
    }
}
