/*
 * Represents one connected session, filled from a query-result row. The row gives the ticket,
 * application, machine, logon and last-access times, license type, and the logged-on user as a
 * security proxy. Only the dataset form of Deserialize does anything, and Serialize returns an
 * empty string.
 */
using System;
using System.Data;
using dmsHelper;
using renvevex;

namespace renvevex
{
	public class CConnectedUser : ISerializable
	{
		private string msOID = string.Empty;

		private ISecurityPrincipal moUser;

		private AppTypeEnum meAppType;

		private string msAppName = string.Empty;

		private string msMachineName = string.Empty;

		private DateTime mtSessionStartOn = DateTime.FromOADate(0.0);

		private DateTime mtTokenRenewedOn = DateTime.FromOADate(0.0);

		private LicenseTypeEnum meAllotedLicenseType;

		public LicenseTypeEnum AllotedLicenseType => meAllotedLicenseType;

		public string OID => msOID;

		public ISecurityPrincipal LogonUser => moUser;

		public AppTypeEnum AppType => meAppType;

		public string MachineName => msMachineName;

		public DateTime SessionStartedOn => mtSessionStartOn;

		public DateTime RenewedOn => mtTokenRenewedOn;

		public string AppName => msAppName;

		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				DataRow fields = ((CLoadFromDataset)poArgument).Fields;
				// A DBNull ticket or app name becomes an empty string. AppType, LicenseType,
				// UserID and both dates must hold values, because Convert throws on DBNull for
				// them.
				msOID = fields["TicketID"]?.ToString() ?? "";
				meAppType = (AppTypeEnum)Convert.ToInt32(fields["AppType"]);
				msMachineName = Convert.ToString(fields["MachineName"]);
				mtSessionStartOn = Convert.ToDateTime(fields["LogonDateTime"]);
				mtTokenRenewedOn = Convert.ToDateTime(fields["LastAccessedDateTime"]);
				meAllotedLicenseType = (LicenseTypeEnum)Convert.ToInt32(fields["LicenseType"]);
				msAppName = fields["AppName"]?.ToString() ?? "";
				// The user proxy is created once and refilled on later loads. A caller holding
				// LogonUser therefore sees it change when the same instance is reloaded, as the
				// CConnectedUsers enumerator does.
				if (moUser == null)
				{
					moUser = new CSecurityObjectProxy();
				}
				CSecurityObjectProxy cSecurityObjectProxy = (CSecurityObjectProxy)moUser;
				cSecurityObjectProxy.ID = Convert.ToInt32(fields["UserID"]);
				cSecurityObjectProxy.Name = Convert.ToString(fields["UserIDName"]);
				cSecurityObjectProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
			}
		}

		string ISerializable.Serialize()
		{
			return string.Empty;
		}
	}
}
