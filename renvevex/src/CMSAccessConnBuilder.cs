/*
 * Builds a Jet OLE DB connection string for an Access file from a CDBConnector, picking the
 * password by login mode.
 */
using dmsHelper;

namespace renvevex
{
	internal class CMSAccessConnBuilder : IConnectionStringAdaptor
	{
		public string GetConnectionString(CDBConnector poConnector)
		{
			string password = string.Empty;
			// Non-interactive logins fall back to the built-in password rather than failing.
			if (!poConnector.InteractiveLogin)
			{
				if (poConnector.IsPasswordSet)
				{
					password = poConnector.Password;
				}
				else
				{
					password = "<DEFAULT_DB_PASSWORD>";
				}
			}
			else if (poConnector.IsPasswordSet)
			{
				password = poConnector.Password;
			}
			else
			{
				// Interactive logins with no password raise error 8297 and yield an empty string.
				modErrorHandling.RaiseError(modErrorNumbers.ERR_SYS_PASSWORD_NOT_PROVIDED_ERR, "CMSAccessConnBuilder:GetConnectionString");
				return string.Empty;
			}
			return "Provider=" + "Microsoft.Jet.OLEDB.4.0" + ";Data Source=" + (poConnector.DBLocation + "\\" + poConnector.DBName) + ";Persist Security Info=" + "False" + ";Jet OLEDB:Database Password=" + CMSSQLConnBuilder.QuoteValue(password) + ";Jet OLEDB:Database Locking Mode=" + "1" + ";OLE DB Services = -1";
		}
	}
}
