/*
 * Holds a logon ticket loaded from CLoadTicketArgs and renews it against the tblLogonSession
 * table. Deserialize fills every field and marks the ticket as null when it has no ID. RenewTicket
 * then runs an UPDATE that stamps the current UTC time, but only while the session is still within
 * its validity window, and raises error 12291 when no row matches. The master database is fetched
 * lazily from the service ticket on first use, which also records the read-only flag that
 * TicketExpiresOn reads. Ticket IDs written to the log are masked to their last four characters.
 */
using dmsHelper;
using LogHelper;
using System;

namespace renvevex;

public class CTicket : dmsHelper.ISerializable {
  private string msTicketID = string.Empty;
  /// <summary>
  /// Both times start at the OLE automation zero date until Deserialize or a successful renewal
  /// replaces them.
  /// </summary>
  private DateTime mtValidatedOn = DateTime.FromOADate(0.0);
  private DateTime mtTicketIssuedOn = DateTime.FromOADate(0.0);
  private int mlValidity;
  private int mlPoolingInterval;
  private AccessTypeEnum meAccessType;
  private bool mbNullTicket;
  private bool mbMasterDBIsReadOnly;
  private string msServiceTicket = string.Empty;
  private CMasterDB moMasterDB;
  private static int miIterationCount;

  /// <summary>
  /// Resolved once per instance. mbMasterDBIsReadOnly is set only here, so it stays false until
  /// this getter first runs.
  /// </summary>
  private CMasterDB MasterDB {
    get {
      if (this.moMasterDB == null) {
        this.moMasterDB = moddmsHelper.NullSession(this.msServiceTicket).MasterDB;
        this.mbMasterDBIsReadOnly = this.moMasterDB.IsReadonly;
      }
      return this.moMasterDB;
    }
  }

  /// <summary>
  /// Masks the ticket for logging: an ID of four or fewer characters becomes only stars, while
  /// "ABCDEFGH" becomes "****EFGH".
  /// </summary>
  private string LoggedTicketID {
    get {
      if (string.IsNullOrEmpty(this.msTicketID) || this.msTicketID.Length <= 4)
        return "****";
      return "****" + this.msTicketID.Substring(this.msTicketID.Length - 4);
    }
  }

  /// <summary>
  /// Replaces every occurrence of the full ticket ID with its masked form so SQL and query results
  /// can be logged. Null text or an empty ID returns the text unchanged.
  /// </summary>
  private string HideTicket(string text) {
    if (string.IsNullOrEmpty(this.msTicketID) || text == null)
      return text;
    return text.Replace(this.msTicketID, this.LoggedTicketID);
  }

  public string TicketID => this.msTicketID;

  public int Validity => this.mlValidity;

  public DateTime TicketIssuedOn => this.mtTicketIssuedOn;

  /// <summary>
  /// For a real ticket on a writable master database, expiry is the last validation time plus the
  /// polling interval, so validation at 10:00 with a 15-minute interval gives 10:15. Otherwise it
  /// is always the polling interval from now.
  /// </summary>
  public DateTime TicketExpiresOn {
    get {
      return !this.mbNullTicket && !this.mbMasterDBIsReadOnly ? this.mtValidatedOn.AddMinutes((double) this.mlPoolingInterval) : DateTime.Now.AddMinutes((double) this.mlPoolingInterval);
    }
  }

  public AccessTypeEnum AccessType => this.meAccessType;

  /// <summary>
  /// These defaults hold until Deserialize runs: a 5-minute validity, view-only access and a
  /// non-null ticket.
  /// </summary>
  public CTicket() {
    this.mlValidity = 5;
    this.meAccessType = AccessTypeEnum.atViewOnly;
    this.mbNullTicket = false;
    CTicket.miIterationCount = 0;
  }

  /// <summary>
  /// Arguments of any other type are ignored and leave the ticket unchanged. An empty or null
  /// TicketID marks a null ticket, which RenewTicket treats as renewed without touching the
  /// database.
  /// </summary>
  void dmsHelper.ISerializable.Deserialize(dmsHelper.IArguments poArgument) {
    if (!(poArgument is CLoadTicketArgs))
      return;
    CLoadTicketArgs loTicketArgs = (CLoadTicketArgs) poArgument;
    this.msTicketID = loTicketArgs.TicketID;
    this.mlValidity = loTicketArgs.TicketValidity;
    this.mlPoolingInterval = loTicketArgs.PollingInterval;
    this.mtTicketIssuedOn = loTicketArgs.TicketIssuedOn;
    this.mtValidatedOn = loTicketArgs.TicketRenewedOn;
    this.meAccessType = loTicketArgs.AccessType;
    this.msServiceTicket = loTicketArgs.ServiceTicket;
    this.mbNullTicket = string.IsNullOrEmpty(this.msTicketID);
  }

  /// <summary>
  /// Nothing is written out; the ticket is only ever loaded.
  /// </summary>
  string dmsHelper.ISerializable.Serialize() => string.Empty;

  /// <summary>
  /// Returns true when a session row was updated. On expiry it raises error 12291 and returns false
  /// only if RaiseError returns.
  /// </summary>
  public bool RenewTicket() {
    modGeneral.LogTimeout(LogType.ltDebug, null, null, "BEGIN");
    ++CTicket.miIterationCount;
    bool lbRenewed = false;
    if (this.mbNullTicket) {
      modGeneral.LogTimeout(LogType.ltDebug, null, null, "mbNullTicket = true");
      return true;
    }
    IPersistContext masterDb = (IPersistContext) this.MasterDB;
    CPassThroughQuery passThroughQuery = new CPassThroughQuery();
    // This UTC time is written to the row and, on success, kept as mtValidatedOn.
    DateTime ltValidatedOn = modDateTime.UTCNow();
    modGeneral.LogTimeout(LogType.ltInformation, null, null, string.Format("User={0}|Ticket={1}|mlValidity={2}", (object) this.moMasterDB.Session.WhoAmI.UserName, (object) this.LoggedTicketID, (object) this.mlValidity));
    string lsValidatedOn = masterDb.Adaptor().DBDateTime(ltValidatedOn);
    modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|LastValidatedOn=" + lsValidatedOn);
    passThroughQuery.SQL = "UPDATE tblLogonSession SET LastAccessedDateTime = " + lsValidatedOn + " WHERE TicketID = " + masterDb.Adaptor().DBStringW(this.msTicketID, false, 255 /*0xFF*/);
    // With a positive validity, only a row last accessed within the past mlValidity minutes is
    // updated. For example, validity 5 at 10:07 requires a last access at or after 10:02. Zero or
    // negative validity renews regardless of age.
    if (this.mlValidity > 0) {
      string lsThresholdTime = masterDb.Adaptor().DBDateTime(ltValidatedOn.AddMinutes((double) (-1 * this.mlValidity)));
      modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|ThresholdTime=" + lsThresholdTime);
      passThroughQuery.SQL = passThroughQuery.SQL + " AND LastAccessedDateTime >= " + lsThresholdTime;
    }
    modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|UPDATE-SQL=" + this.HideTicket(passThroughQuery.SQL));
    int liRecordsAffected = masterDb.ExecuteNonQuery((IQuery) passThroughQuery);
    modGeneral.LogTimeout(LogType.ltInformation, null, null, string.Format("User={0}|Ticket={1}|RecordsAffected={2}", (object) this.moMasterDB.Session.WhoAmI.UserName, (object) this.LoggedTicketID, (object) liRecordsAffected));
    // When nothing was updated, a SELECT with the same filters runs only to log whether the ticket
    // row exists. Its result does not change the outcome.
    if (liRecordsAffected <= 0) {
      passThroughQuery.SQL = "SELECT TicketID FROM tblLogonSession WHERE TicketID = " + masterDb.Adaptor().DBStringW(this.msTicketID, false, 255 /*0xFF*/);
      if (this.mlValidity > 0) {
        string lsSelectThresholdTime = masterDb.Adaptor().DBDateTime(ltValidatedOn.AddMinutes((double) (-1 * this.mlValidity)));
        modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|SELECT-ThresholdTime=" + lsSelectThresholdTime);
        passThroughQuery.SQL = passThroughQuery.SQL + " AND LastAccessedDateTime >= " + lsSelectThresholdTime;
        modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|SELECT-SQL=" + this.HideTicket(passThroughQuery.SQL));
      }
      string lsSelectResult = masterDb.ExecuteScalar((IQuery) passThroughQuery, "");
      modGeneral.LogTimeout(LogType.ltInformation, null, null, "User=" + this.moMasterDB.Session.WhoAmI.UserName + "|Ticket=" + this.LoggedTicketID + "|SELECT-RESULT=" + this.HideTicket(lsSelectResult));
    }
    // The affected-row count alone decides the outcome: any updated row counts as a renewal.
    if (liRecordsAffected > 0) {
      this.mtValidatedOn = ltValidatedOn;
      lbRenewed = true;
    } else {
      modGeneral.LogTimeout(LogType.ltInformation, null, null, string.Format("User={0}|Ticket={1}|ERROR={2}-DOQ_ERR_USER_SESSION_EXPIRED", (object) this.moMasterDB.Session.WhoAmI.UserName, (object) this.LoggedTicketID, (object) modErrorNumbers.DOQ_ERR_USER_SESSION_EXPIRED));
      modErrorHandling.RaiseError(modErrorNumbers.DOQ_ERR_USER_SESSION_EXPIRED, "CTicket:RenewTicket");
      return lbRenewed;
    }
    return lbRenewed;
  }
}
