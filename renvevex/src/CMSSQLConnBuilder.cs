/*
 * Turns a CDBConnector's settings into one SQLOLEDB connection string. GetConnectionString
 * resolves the user name and password, maps the network protocol to a Network Library clause and
 * optional port, and picks integrated or user/password security. It then joins these pieces with
 * the catalog and data source.
 */
using System;

namespace renvevex
{
	public class CMSSQLConnBuilder : IConnectionStringAdaptor
	{
		public string GetConnectionString(CDBConnector poConnector)
		{
			string sPassWord = string.Empty;
			string sUserName = string.Empty;
			string sNetworkProtocol = string.Empty;
			string sPort = string.Empty;
			string sAuthenticationMode = string.Empty;
			string sReturn = string.Empty;

			// Under non-interactive login, an unset user name silently becomes empty.
			if (!poConnector.InteractiveLogin)
			{
				if (poConnector.IsUserNameSet)
				{
					sUserName = poConnector.UserName;
				}
				else
				{
					sUserName = string.Empty;
				}
			}
			else if (poConnector.IsUserNameSet)
			{
				sUserName = poConnector.UserName;
			}
			else
			{
                // Returning right after RaiseError gives callers an empty string, never a partial
                // one.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SYS_USERNAME_NOT_PROVIDED_ERR, "CMSSQLConnBuilder:GetConnectionString", new string[] { });
                return string.Empty;
            }

			if (!poConnector.InteractiveLogin)
			{
				if (poConnector.IsPasswordSet)
				{
					sPassWord = poConnector.Password;
				}
				else
				{
					sPassWord = string.Empty;
				}
			}
			else if (poConnector.IsPasswordSet)
			{
				sPassWord = poConnector.Password;
			}
			else
			{
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SYS_PASSWORD_NOT_PROVIDED_ERR, "CMSSQLConnBuilder:GetConnectionString", new string[] { });
                return string.Empty;
            }
            switch (poConnector.NetworkProtocol)
			{
				case NetworkProtocolEnum.npWinRPC:
					{
						sNetworkProtocol = "Network Library=DBMSRPCN;";
						break;
					}
				case NetworkProtocolEnum.npTCPIP:
					{
						sNetworkProtocol = "Network Library=DBMSSOCN;";
						// Only TCP/IP sets sPort. For example, a port of "5000" yields ",5000",
						// while an empty port yields ",1433".
						if (poConnector.Port.Length != 0)
						{
							sPort = "," + poConnector.Port;
						}
						else
						{
							sPort = ",1433";
						}
						break;
					}
				case NetworkProtocolEnum.npSPXIPX:
					{
						sNetworkProtocol = "Network Library=DBMSSPXN;";
						break;
					}
				case NetworkProtocolEnum.npNamedPipe:
					{
						sNetworkProtocol = "Network Library=DBNMPNTW;";
						break;
					}
				// Unrecognised protocols add no Network Library clause.
				default:
					{
						sNetworkProtocol = string.Empty;
						break;
					}
			}

			// With auOS the resolved credentials are unused, though a missing one under
			// interactive login has already ended the method.
			if (poConnector.AuthenticationMode == DBAuthenticationModeEnum.auOS)
			{
				sAuthenticationMode = "Integrated Security=SSPI;";
			}
			else
			{
				// Non-interactive login with nothing set produces "User ID=;Password=;".
				sAuthenticationMode = "User ID=" + QuoteValue(sUserName) + ";Password=" + QuoteValue(sPassWord) + ";";
			}

			// Create Connection String
			sReturn = "Provider=SQLOLEDB.1;Persist Security Info=False;" + sNetworkProtocol;
			// Example: catalog Docs on host srv over TCP/IP with no port ends in "Initial
			// Catalog=Docs;Data Source=srv,1433;".
			sReturn = sReturn + sAuthenticationMode + "Initial Catalog=" + poConnector.DBName + ";Data Source=" + poConnector.DBLocation + sPort + ";";

			return sReturn;
		}

		// Encloses a value in double quotes, doubling any double quote inside, when it holds
		// characters that would otherwise break the attribute list.
		internal static string QuoteValue(string value)
		{
			if (value.IndexOfAny(new char[] { ';', '"', '\'' }) < 0 && value.Trim() == value)
			{
				return value;
			}
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}
	}
}
