using System;
using System.Net.Mail;
using System.Net.Mime;
namespace nordeVel;

/// <summary>
/// Class of obtetro
/// </summary>
public class CSendMail
{
    CAttachments moAttachments;
    string msSender = string.Empty;
    string msRecipients = string.Empty;
    string msSubject = string.Empty;
    string msMessage = string.Empty;
    string msMessageHtml = string.Empty;
    string msCC = string.Empty;
    string msBCC = string.Empty;

    /// <summary>
    /// Class constructor
    /// </summary>
    public CSendMail()
    {
        moAttachments = new CAttachments();
    }

    /// <summary>
    /// Gets or sets the sender address
    /// </summary>
    public string Sender { get { return msSender; } set { msSender = value; } }

    /// <summary>
    /// Gets or sets the recipients, separated by ',' or ';'
    /// </summary>
    public string Recipients { get { return msRecipients; } set { msRecipients = value; } }

    /// <summary>
    /// Gets or sets the subject
    /// </summary>
    public string Subject { get { return msSubject; } set { msSubject = value; } }

    /// <summary>
    /// Gets or sets the plain text message
    /// </summary>
    public string Message { get { return msMessage; } set { msMessage = value; } }

    /// <summary>
    /// Gets or sets the HTML message
    /// </summary>
    public string MessageHtml { get { return msMessageHtml; } set { msMessageHtml = value; } }

    /// <summary>
    /// Gets or sets the CC recipients, separated by ',' or ';'
    /// </summary>
    public string CC { get { return msCC; } set { msCC = value; } }

    /// <summary>
    /// Gets or sets the BCC recipients, separated by ',' or ';'
    /// </summary>
    public string BCC { get { return msBCC; } set { msBCC = value; } }

    /// <summary>
    /// Gets the attachments list
    /// </summary>
    public CAttachments Attachments { get { return moAttachments; } }

    bool Validate()
    {
        return true;
    }

    /// <summary>
    ///  Sendding the mail if valid
    /// </summary>
    /// <param name="psSMTPserver">SMTP server (host) entry.</param>
    /// <param name="plPortNumber">Port number of the SMTP service on the server. 0 will use -1 (default port).</param>
    /// <param name="psUserName">If the server requires Authentication, provides username</param>
    /// <param name="psPassword">If the server requires Authentication, provides password</param>
    public bool Send(string psSMTPserver, int plPortNumber, string psUserName, string psPassword)
    {
        string[] sServer = psSMTPserver.Split(':');

        return Send(sServer.Length > 0 ? sServer[0] : psSMTPserver, plPortNumber, psUserName, psPassword, sServer.Length == 2 ? true : false);
    }

    /// <summary>
    ///  Sendding the mail if valid
    /// </summary>
    /// <param name="psSMTPserver">SMTP server (host) entry.</param>
    /// <param name="plPortNumber">Port number of the SMTP service on the server. 0 will use -1 (default port).</param>
    /// <param name="psUserName">If the server requires Authentication, provides username</param>
    /// <param name="psPassword">If the server requires Authentication, provides password</param>
    /// <param name="pbEnableSsl">If <c>true</c> Enable Secured Connection; otherwise connect using non secured</param>
    public bool Send(string psSMTPserver, int plPortNumber, string psUserName, string psPassword, bool pbEnableSsl)
    {
        if (!Validate())
            return false;

        using (MailMessage Email = new MailMessage())
        {
            foreach (string sTo in msRecipients.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                Email.To.Add(sTo);

            foreach (string sCC in msCC.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                Email.CC.Add(sCC);

            foreach (string sBCC in msBCC.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                Email.Bcc.Add(sBCC);

            if (!string.IsNullOrEmpty(msSender))
                Email.From = new MailAddress(msSender);

            Email.Subject = msSubject;

            if (!string.IsNullOrEmpty(msMessage))
            {
                Email.IsBodyHtml = false;
                Email.Body = msMessage;
            }
            else
            {
                Email.IsBodyHtml = true;
                Email.Body = msMessageHtml;
            }

            if (!string.IsNullOrEmpty(msMessageHtml))
            {
                ContentType mimeType = new ContentType("text/html");
                AlternateView alternate = AlternateView.CreateAlternateViewFromString(msMessageHtml, mimeType);
                Email.AlternateViews.Add(alternate);
            }

            foreach (CAttachment oAttachment in moAttachments)
            {
                if (oAttachment.Source == CAttachment.FileSourceEnum.fsDisk)
                    Email.Attachments.Add(new Attachment(oAttachment.FilePath));
                else
                    Email.Attachments.Add(new Attachment(oAttachment.Stream, oAttachment.FileName, oAttachment.MimeType));
            }

            using (SmtpClient smtpserver = new SmtpClient())
            {
                if (smtpserver.DeliveryMethod == SmtpDeliveryMethod.Network)
                {
                    smtpserver.EnableSsl = pbEnableSsl;
                    smtpserver.Host = psSMTPserver.Trim();
                    if (plPortNumber > 0)
                        smtpserver.Port = plPortNumber;

                    if (!string.IsNullOrEmpty(psUserName))
                        smtpserver.Credentials = new System.Net.NetworkCredential(psUserName, psPassword);
                    else
                        smtpserver.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                }

                smtpserver.Send(Email);
            }
        }

        return true;
    }
}
