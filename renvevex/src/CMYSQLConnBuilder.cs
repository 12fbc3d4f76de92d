/*
 * Builds an ODBC connection string for MySQL from the connector's database name, server,
 * credentials and port. The user name and password follow the same rule: when their values are not
 * set, a non-interactive login leaves them empty, while an interactive login raises an error and
 * returns an empty string. An empty port becomes 3306.
 */
using System;

namespace renvevex
{
    class CMYSQLConnBuilder : IConnectionStringAdaptor
	{
		const int CONN_STR_OPTIONS = 18475;

		public string GetConnectionString(CDBConnector poConnector)
		{
			string pwd = string.Empty, uname = string.Empty, port = string.Empty, connString = string.Empty;

			// Outside interactive login, a missing user name is accepted and sent as an empty UID.
			if (!poConnector.InteractiveLogin)
			{
				if ((poConnector.IsUserNameSet))
				{
					uname = poConnector.UserName;
				}
				else
				{
					uname = string.Empty;
				}
			}
			else if ((poConnector.IsUserNameSet))
			{
				uname = poConnector.UserName;
			}
			else
			{
				modErrorHandling.RaiseError(ERRORENUM.E_UNAME_NOTSET, "CMYSQLConnBuilder:GetConnectionString");
				return string.Empty;
			}

			if (!poConnector.InteractiveLogin)
			{
				if ((poConnector.IsPasswordSet))
				{
					pwd = poConnector.Password;
				}
				else
				{
					pwd = string.Empty;
				}
			}
			else if ((poConnector.IsPasswordSet))
			{
				pwd = poConnector.Password;
			}
			else
			{
				modErrorHandling.RaiseError(ERRORENUM.E_PWD_NOTSET, "CMYSQLConnBuilder:GetConnectionString");
				return string.Empty;
			}

			if (!(poConnector.Port.Length == 0))
			{
				port = poConnector.Port;
			}
			else
			{
				port = "3306";
			}

			// Trim('\0') strips leading and trailing null characters from the credentials, so
			// "bob\0\0" becomes "bob".
			connString = "Driver=RENRATO-MySQL Unicode;" + "DATABASE=" + poConnector.DBName + ";" + "SERVER=" + poConnector.DBLocation + ";" + "UID=" + QuoteValue(uname.Trim('\0')) + ";";
			connString = connString + "PASSWORD=" + QuoteValue(pwd.Trim('\0')) + ";" + "PORT=" + port + ";" + "OPTION=" + CONN_STR_OPTIONS + ";";
			return connString;
		}

		// Encloses a value in braces, doubling any closing brace, when it holds characters
		// that would otherwise break the attribute list.
		private static string QuoteValue(string value)
		{
			if (value.IndexOfAny(new char[] { ';', '=', '{', '}' }) < 0 && value.Trim() == value)
			{
				return value;
			}
			return "{" + value.Replace("}", "}}") + "}";
		}
	}
}
